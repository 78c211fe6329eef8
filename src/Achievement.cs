/*
 * Enumerations for achievements: where one is shown (map, UI or both) and which kind of progress
 * it counts; NUM follows the last kind and equals their count.
 */
using LitJson;
using UnityEngine;

public enum AchievementContext
{
	UI_AND_MAP = 0,
	MAP,
	UI,
}

public enum AchievementType
{
    CUSTOM = 0,
    COMPLETE_MISSION = 1,
    KILL_BOSS = 2,
    KILL_MONSTERS = 3,
    WIN_BATTLES = 4,
    LOSE_BATTLES = 5,
    BUY_HERO = 6,
    BUY_HEROES = 7,
    COLLECT_MONEY = 8,
    HERO_LEVEL = 9,
    PURCHASE_ITEMS = 10,
    SPEND_MONEY = 11,
    COLLECT_ALL_BAGS = 12,
    UPGRADE_ITEM = 13,
    WIN_IN_ROW = 14,        // hero parameter
    LOSE_IN_ROW = 15,        // hero parameter
    NUM,
}
