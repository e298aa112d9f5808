// Stand-ins for the third-party Unity assets the scripts use: DuloGames.UI.UIWindow (a window shown
// and hidden), Crosstales.Common.Util.Singleton and Crosstales.FB.FileBrowser (a file dialog that
// prints its title and takes the next input line as the chosen path; an empty line cancels), and
// Michsky.UI.ModernUIPack.DemoManager (the panel scroller of the demo screens).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DuloGames.UI
{
    public class UIWindow : MonoBehaviour, IShowState
    {
        public void Show() { Show(false); }
        public void Show(bool instant) { gameObject.SetActive(true); }
        public void Hide() { Hide(false); }
        public void Hide(bool instant) { gameObject.SetActive(false); }
        public string ShowState() { return "[window]"; }
    }
}

namespace Crosstales.Common.Util
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T _instance;
        public static T Instance
        {
            get
            {
                if (!_instance) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }
    }
}

namespace Crosstales.FB
{
    public class FileBrowser : Crosstales.Common.Util.Singleton<FileBrowser>
    {
        static string Ask(string title, string defaultName, string[] extensions)
        {
            string ext = extensions == null || extensions.Length == 0 ? "*" : string.Join(",", extensions.Select(e => "*." + e));
            Player.Out.WriteLine("[file dialog] " + title + (string.IsNullOrEmpty(defaultName) ? "" : " (" + defaultName + ")") + " [" + ext + "]: enter a path, or an empty line to cancel");
            Player.Out.Flush();
            return (Player.ReadLine() ?? "").Trim();
        }

        public string OpenSingleFile(string title, string directory, string defaultName, params string[] extensions) { return Ask(title, defaultName, extensions); }
        public string SaveFile(string title, string directory, string defaultName, params string[] extensions) { return Ask(title, defaultName, extensions); }
    }
}

namespace Michsky.UI.ModernUIPack
{
    public class DemoManager : MonoBehaviour, IShowState
    {
        public Scrollbar listScrollbar;
        public bool enabeScrolling = true;
        public float animValue;
        public int currentPanelIndex = -1;

        /// <summary>Shows the panel with this index as the current one.</summary>
        public void PanelAnim(int index) { currentPanelIndex = index; }

        void Update()
        {
            if (!enabeScrolling && listScrollbar) { listScrollbar.value = animValue; enabeScrolling = true; }
        }

        public string ShowState() { return "[panel " + currentPanelIndex + "]"; }
    }
}
