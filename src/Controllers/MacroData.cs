/*
 * Holds one macro step: an integer type, a key, a delay and a scroll amount, all set by the
 * constructor and changeable afterwards.
 */
using System;
using UnityEngine;

namespace EVVOTIA.Controllers
{
    public class MacroData
    {
        public int Type { get; set; }
        public KeyCode Key { get; set; }
        public int Delay { get; set; }
        public int Scroll { get; set; }

        public MacroData(int type, KeyCode key, int delay,int scroll)
        {
            Type = type;
            Key = key;
            Delay = delay;
            Scroll = scroll;
        }
    }
}
