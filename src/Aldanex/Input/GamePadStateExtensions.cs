/*
 * Lets callers test whether any button in a combined Buttons flag value is held. It checks each
 * single enum member in turn against the pad state.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Input;
using System.Reflection;

namespace Aldanex.Input
{
	public static class GamePadStateExtensions
	{
		/// <summary>
		/// The public static fields of an enum type are its members, so this lists every individual
		/// button value.
		/// </summary>
		static readonly IEnumerable<Buttons> individualButtons = typeof(Buttons).GetFields(BindingFlags.Static | BindingFlags.Public).Select(x => (Buttons)x.GetValue(null));

		public static void Initialize()
		{
		}

		public static bool AreAnyButtonsPressed(this GamePadState state, Buttons buttons)
		{
			foreach (var button in individualButtons)
				if ((buttons & button) != 0 && state.IsButtonDown(button))
					return true;

			return false;
		}
	}
}
