/*
 * Hangar unit whose Create raises the level to at least 1, so 0 becomes 1.
 */
using UnityEngine;
using Data;

namespace Hangar
{
	public class UnitHangar : Game.Unit.UnitBase
	{
		public static UnitHangar Create(string playerName, UnitsInfo.Unit unit, int level)
		{
			level = Mathf.Max(1, level);
			return Create<UnitHangar>(playerName, unit, level);
		}
	}
}
