/*
 * Unit selector screen that refreshes on both Init and Show. Its cells are collected once from the
 * container. It binds one unit per entry of the static unit list by asking GetElementOrClone for
 * the cell at each index, and with exactly five entries a sixth cell is bound to null to show an
 * empty slot.
 */
using PlayerInfo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel.UI;

namespace Hangar.UnitsSelector
{
	public class UnitsSelectorScreen : AbstractScreen
	{
		[SerializeField]
		private RectTransform unitsCellsPlace = null;

		List<UnitsSelectorCell> unitCells;

		public override void Init()
		{
			base.Init();
			Refresh();
		}

		public override void Show(object[] args = null)
		{
			base.Show(args);
			Refresh();
		}

		private void Refresh()
		{
			if (unitCells == null)
			{
				unitCells = unitsCellsPlace.GetComponentsInChildren<UnitsSelectorCell>().ToList();
			}

			Data.UnitsInfo.Unit[] unitsInfos = Data.UnitsInfo.Units;
			for (int i = 0; i < unitsInfos.Length; i++)
			{
				Units.Unit unit = Units.Get(unitsInfos[i].Name);
				Default.Utils.Utils.GetElementOrClone(unitCells, i).Init(unit);
			}

			if (unitsInfos.Length == 5)
			{
				Default.Utils.Utils.GetElementOrClone(unitCells, 5).Init(null);
			}
		}
	}
}
