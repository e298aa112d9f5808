using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
	public class DemoScrollForMore : MonoBehaviour
	{
		[Header("RESOURCES")]
		public Scrollbar listScrollbar;
		public Animator SFMAnimator;

		[Header("SETTINGS")]
		public float fadeOutValue;

		void Update()
		{
			//If the bar moves below a certain field, show "SCROLL FOR MORE"
			if (listScrollbar.value >= fadeOutValue) { SFMAnimator.Play("SFM In"); }

			//Else, hide it
			else { SFMAnimator.Play("SFM Out"); }
		}
	}
}
