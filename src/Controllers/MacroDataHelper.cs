/*
 * Keeps macro steps in the order they were added; callers append steps, read them back by position
 * and count, or empty the list to start over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVVOTIA.Controllers
{
    public class MacroDataHelper
    {
        private List<MacroData> macroDataList;
        public MacroDataHelper()
        {
            // MacroDataHelper의 생성자
            macroDataList = new List<MacroData>();
        }
        /// <summary>
        /// Appends a new step built from the four values, so duplicates are kept as separate
        /// entries.
        /// </summary>
        public void AddToTail(int type, KeyCode key, int delay, int scroll)
        {
            // AddToTail 메서드의 구현

            MacroData macro = new MacroData(type, key, delay, scroll);

            // Tail에 노드 추가
            macroDataList.Add(macro);
        }

        public void RemoveAll()
        {
            macroDataList.Clear();
        }

        /// <summary>
        /// Any index below zero or at or past the count returns null instead of throwing; for
        /// example, with 3 steps, index 3 gives null.
        /// </summary>
        public MacroData GetDataElementByIndex(int index)
        {
            if (index >= 0 && index < macroDataList.Count)
            {
                return macroDataList[index];
            }
            else
            {
                return null; // 범위 밖의 인덱스에 대한 처리
            }
        }

        public int GetCount()
        {
            // GetCount 메서드의 구현
            return macroDataList.Count;
        }
    }
}
