/*
 * Holds one serializable mouse profile (control mode, key bindings, LED, DPI stages and macros)
 * and a MouseProfile container that groups a list of them under a name and a type. The ProfileData
 * constructor fills every section with defaults. The lookup helpers scan the key and macro lists
 * linearly and treat a null list as holding nothing. ProfileManager writes and reads these classes
 * with JsonUtility, so their public fields are the saved file format.
 */
using System.Collections.Generic;
using UnityEngine;


using System;

namespace EVVOTIA.DataStructure
{
	/// <summary>
	/// Profile 數據
	/// </summary>
	[System.Serializable]
	public class ProfileData
	{
		public string _profile_name;

		public ST_CONTROL_MODE_DATA _control_data;
		public List<ST_KEY_DATA> _key_data;
		public ST_LED_DATA _led_data;		
		public ST_DPI_DATE _dpi_data;

		public List<ST_MACRO_DATA> _macro_data;

		public ProfileData()
		{
			// Random.Range with int arguments excludes the upper bound, so default names run from
			// Profile100 to Profile999, and two new profiles can get the same name.
			_profile_name = string.Format("Profile{0}", UnityEngine.Random.Range(100, 1000));


			_control_data = new ST_CONTROL_MODE_DATA()
			{
				mode = EN_CONTROL_MODE.EN_ANALOG_MODE,
				dead_zone = 35,
				freeform_center_joystick_mode = false,
				polling_rate = 1000
			};

			_key_data = new List<ST_KEY_DATA>();

			_macro_data = new List<ST_MACRO_DATA>();

			

			_led_data = new ST_LED_DATA()
			{
				led_color = 0xffffff,
				profile = EN_LED_PROFILE.EN_LED_STATIC,
			};

			_dpi_data = new ST_DPI_DATE()
			{
				dpi0 = 100,
				dpi1 = 200,
				dpi2 = 400,
				dpi3 = 800,
				dpi4 = 1600,
				dpi5 = 3200,
				freeform_dpi = 50,
				dpi0_ison = true,
				dpi1_ison = true,
				dpi2_ison = true,
				dpi3_ison = true,
				dpi4_ison = true,
				dpi5_ison = true,
			};			
		}

		/// <summary>
		/// Returns 0 for a null or empty list. Otherwise it returns the largest macro_id, starting
		/// the search from Int32.MinValue so that negative ids are still found.
		/// </summary>
		public int maxMacroId
		{
			get
			{
				if(_macro_data == null || _macro_data.Count == 0)
				{
					return 0;
				}

				int max = Int32.MinValue;

				foreach(ST_MACRO_DATA d in _macro_data)
				{
					if(max < d.macro_id)
					{
						max = d.macro_id;
					}
				}

				return max;
			}
		}

		//包含按鍵設置
		public bool ContainsKeycode(HedgeHogKeyCode k)
		{
			if(_key_data != null)
			{
				foreach(ST_KEY_DATA d in _key_data)
				{
					if(d.key_code == k)
					{
						return true;
					}
				}
			}

			return false;
		}

		//獲取某一個按鍵的配置
		public ST_KEY_DATA GetKeyData(HedgeHogKeyCode k)
		{
			if(_key_data != null)
			{
				foreach(ST_KEY_DATA d in _key_data)
				{
					if(d.key_code == k)
					{
						return d;
					}
				}
			}

			return null;
		}

		//是否包含id獲取宏配置
		public bool ContainsMacro(int id)
		{
			if(_macro_data == null)
			{
				return false;
			}

			foreach(ST_MACRO_DATA d in _macro_data)
			{
				if(d.macro_id  == id)
				{
					return true;
				}
			}

			return false;
		}

		//獲取宏數據
		public ST_MACRO_DATA GetMacroData(int id)
		{
			if (_macro_data == null)
			{
				return null;
			}

			foreach (ST_MACRO_DATA d in _macro_data)
			{
				if (d.macro_id == id)
				{
					return d;
				}
			}

			return null;
		}

		//刪除宏
		public void RemoveMacro(int id)
		{
			if(_macro_data == null)
			{
				return;
			}

			// Scans from the end and stops at the first hit, so when ids repeat only the last
			// matching macro is removed.
			for(int i = _macro_data.Count - 1; i >= 0; i--)
			{
				if(_macro_data[i].macro_id == id)
				{
					_macro_data.RemoveAt(i);
					return;
				}
			}
		}
	}

	/// <summary>
	/// ProfileManager reads type 0 as the left mouse when naming backups, and matches type against
	/// the active mouse when importing a file that holds several mice.
	/// </summary>
	[System.Serializable]
	public class MouseProfile
	{
		public string name;
		public int type;

		public List<ProfileData> profiles;

		public MouseProfile()
		{
			profiles = new List<ProfileData>();
		}
	}
}
