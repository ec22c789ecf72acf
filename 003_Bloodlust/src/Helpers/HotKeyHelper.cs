/*
 * Offers Ctrl+letter hotkey choices as settings dropdowns and checks at runtime whether a chosen
 * combination was pressed. CreateCtrlDropdown builds the option strings, and _keyMapping maps
 * those same strings back to input keys, so the two must stay spelled exactly alike.
 */
using MCM.Common;
using System;
using System.Collections.Generic;
using TaleWorlds.InputSystem;

namespace BloodLust.helpers
{
	public static class HotKeyHelper
	{
		/// <summary>
		/// Builds 26 options, Ctrl+A to Ctrl+Z. The default "Ctrl+S" is found at index 18, and a
		/// default that is not in the list falls back to index 0, which is Ctrl+A.
		/// </summary>
		private static Dropdown<string> CreateCtrlDropdown(string defaultKey)
		{
			List<string> list = new List<string>();
			for (char c = 'A'; c <= 'Z'; c = (char)(c + '\u0001'))
			{
				list.Add(string.Format("Ctrl+{0}", c));
			}
			int num = list.IndexOf(defaultKey);
			if (num < 0)
			{
				num = 0;
			}
			return new Dropdown<string>(list, num);
		}
		public static bool IsControlAndKeyPressed(string key)
		{
			// A null, empty or unmapped string returns false before any input is read.
			if (string.IsNullOrEmpty(key) || !_keyMapping.ContainsKey(key))
			{
				return false;
			}
			// Either Control key counts when held down, while the letter has to pass the pressed
			// check rather than the held one.
			return (Input.IsKeyDown(InputKey.LeftControl) || Input.IsKeyDown(InputKey.RightControl)) && Input.IsKeyPressed(_keyMapping[key]);
		}
		private static readonly Dictionary<string, InputKey> _keyMapping = new Dictionary<string, InputKey> {
			{
				"Ctrl+A",
				InputKey.A
			},
			{
				"Ctrl+B",
				InputKey.B
			},
			{
				"Ctrl+C",
				InputKey.C
			},
			{
				"Ctrl+D",
				InputKey.D
			},
			{
				"Ctrl+E",
				InputKey.E
			},
			{
				"Ctrl+F",
				InputKey.F
			},
			{
				"Ctrl+G",
				InputKey.G
			},
			{
				"Ctrl+H",
				InputKey.H
			},
			{
				"Ctrl+I",
				InputKey.I
			},
			{
				"Ctrl+J",
				InputKey.J
			},
			{
				"Ctrl+K",
				InputKey.K
			},
			{
				"Ctrl+L",
				InputKey.L
			},
			{
				"Ctrl+M",
				InputKey.M
			},
			{
				"Ctrl+N",
				InputKey.N
			},
			{
				"Ctrl+O",
				InputKey.O
			},
			{
				"Ctrl+P",
				InputKey.P
			},
			{
				"Ctrl+Q",
				InputKey.Q
			},
			{
				"Ctrl+R",
				InputKey.R
			},
			{
				"Ctrl+S",
				InputKey.S
			},
			{
				"Ctrl+T",
				InputKey.T
			},
			{
				"Ctrl+U",
				InputKey.U
			},
			{
				"Ctrl+V",
				InputKey.V
			},
			{
				"Ctrl+W",
				InputKey.W
			},
			{
				"Ctrl+X",
				InputKey.X
			},
			{
				"Ctrl+Y",
				InputKey.Y
			},
			{
				"Ctrl+Z",
				InputKey.Z
			}
		};

		/// <summary>
		/// Each setting gets its own dropdown instance with its own default.
		/// </summary>
		public static Dropdown<string> SwitchHeroKey = CreateCtrlDropdown("Ctrl+S");
		public static Dropdown<string> SwitchSoldierKey = CreateCtrlDropdown("Ctrl+X");
		public static Dropdown<string> SwitchEnemyKey = CreateCtrlDropdown("Ctrl+E");
		public static Dropdown<string> CloneKey = CreateCtrlDropdown("Ctrl+D");
		public static Dropdown<string> ChangeArrowMethod = CreateCtrlDropdown("Ctrl+F");
	}
}
