/*
 * Serializable record holding a macro's id, name and its list of entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace EVVOTIA.DataStructure {
  [Serializable]
  public class ST_MACRO_DATA {
    public int macro_id;
    public string macro_name;
    /// <summary>
    /// Starts empty rather than null when constructed.
    /// </summary>
    public List<ST_SINGLE_MACRO_DATA> data = new List<ST_SINGLE_MACRO_DATA>();
  }
}
