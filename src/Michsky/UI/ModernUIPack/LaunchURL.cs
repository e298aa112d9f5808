/*
 * Opens the inspector's URL string with Application.OpenURL when urlLinkOrWeb is called.
 */
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
	public class LaunchURL : MonoBehaviour
	{
		public string URL;

		public void urlLinkOrWeb()	
		{
			Application.OpenURL(URL);
		}
	}
}
