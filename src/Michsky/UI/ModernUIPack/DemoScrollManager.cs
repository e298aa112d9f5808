using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
	public class DemoScrollManager : MonoBehaviour
	{
		[Header("RESOURCES")]
		public Michsky.UI.ModernUIPack.DemoManager panelManager;

		public float topValue;
		public float bottomValue;

		void Update()
		{
			// While the scrollbar is between bottomValue and topValue inclusive, this panel's
			// sibling index picks the panel to animate.
			if (panelManager.listScrollbar.value <= topValue && panelManager.listScrollbar.value >= bottomValue) 
			{ panelManager.PanelAnim(gameObject.transform.GetSiblingIndex()); }
		}

		//If you move a panel to a certain value, this method will convert the value and send it to the animation method
		public void GoToPanel(float panelValue)
		{
			panelManager.enabeScrolling = false;
			panelManager.animValue = panelValue;
		}
	}
}
