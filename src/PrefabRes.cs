/*
 * Constant prefab path strings for the cheer effect, daily tutorial UI and roulette reward item;
 * being const, they are compiled into callers.
 */
using UnityEngine;

	public class PrefabRes
	{
		public const string Cheer = "Prefabs/Game/Cheer";
		public const string TutorialDailyUI = "Prefabs/UI/Tutorials/TutorialDailyUI";
		public const string SPIN_ITEM = "Prefabs/UI/Widgets/RouletteRewardItem";
	}
