/*
 * Keeps per-player analytics counters: total dungeon attempts, win and loss streaks, featured
 * items used, achievement data and attempts per hero and battle. Per-hero attempts live in a
 * private dictionary that is repacked into a string list after every registration. After loading,
 * HandleDeserialization must be called to rebuild the dictionary from that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnalyticsData : Entity
{
    [System.Serializable]
    [System.Xml.Serialization.XmlType("AnalyticsData.Configuration")]
    public class Configuration : EntityConfiguration
    {
        public Configuration() { }
    }

    /// <summary>
    /// Attempt counts for one hero: the total across all battles and a count per battle id.
    /// </summary>
    class HeroDungeonAttempStats
    {
        public int totalAttempts;
        public Dictionary<string, int> dungeonAttempts = new Dictionary<string, int>();
    }

    public int totalDungeonAttempts;
    public int winAmountInRow;
    public int loseAmountInRow;
    
    /// <summary>
    /// Serialized mirror of heroDungeonAttempts, holding one string per hero made of two packed
    /// dictionaries joined by ';'.
    /// </summary>
    [SerializeField]
    public List<string> heroDungeonAttemptsPacked;

    /// <summary>
    /// Restored only from heroDungeonAttemptsPacked, by HandleDeserialization.
    /// </summary>
    private Dictionary<string, HeroDungeonAttempStats> heroDungeonAttempts = new Dictionary<string, HeroDungeonAttempStats>();
    public List<string> usedFeaturedItemsIDs = new List<string>();
    public string currentFeaturedItem = String.Empty;

    public List<AchievementGCData> achievements = new List<AchievementGCData>();

    public AnalyticsData() { }

    #region Hero dungeon attempts

    /// <summary>
    /// Creates the hero and battle entries on first use, then bumps both counters. A first call for
    /// hero h1 in battle b1 leaves totalAttempts 1 and b1 at 1, and a second call in battle b2
    /// gives total 2 with b1 at 1 and b2 at 1.
    /// </summary>
    public void RegisterHeroDungeonAttempt(string heroId, string battleId)
    {
        if (!heroDungeonAttempts.ContainsKey(heroId))
        {
            heroDungeonAttempts.Add(heroId, new HeroDungeonAttempStats());
        }
        HeroDungeonAttempStats heroAttempt = heroDungeonAttempts[heroId];
        heroAttempt.totalAttempts++;
        if (!heroAttempt.dungeonAttempts.ContainsKey(battleId))
        {
            heroAttempt.dungeonAttempts.Add(battleId, 0);
        }
        heroAttempt.dungeonAttempts[battleId] = heroAttempt.dungeonAttempts[battleId] + 1;

        // Repacks every hero on each call so the serialized list stays in step with the
        // dictionary.
        heroDungeonAttemptsPacked = GetHeroDungeonAttemptsPacked();
    }

    private List<string> GetHeroDungeonAttemptsPacked()
    {
        List<string> res = new List<string>();
        foreach (KeyValuePair<string, HeroDungeonAttempStats> pair in heroDungeonAttempts)
        {
            var heroAttempt = new Dictionary<string, string>() { { "heroId", pair.Key }, { "totalAttempts", pair.Value.totalAttempts.ToString() } };
            // Unpacking splits on ';' and reads only parts 0 and 1, so neither packed dictionary
            // may contain that character.
            string data = LangUtils.PackDictionaryToString(heroAttempt)+ ";" + LangUtils.PackDictionaryToString(pair.Value.dungeonAttempts);
            res.Add(data);
        }
        return res;
    }

    private void SetHeroDungeonAttemptsPacked(List<string> data)
    {
        // Replaces the whole dictionary, discarding any attempts registered before loading.
        heroDungeonAttempts = new Dictionary<string, HeroDungeonAttempStats>();
        foreach (string attempts in data)
        {
            string[] attempsSplitted = attempts.Split(';');
            var heroAttempt = LangUtils.UnPackDictionaryFromString(attempsSplitted[0], (str)=> { return str; });
            var specHeroAttempts = LangUtils.UnPackDictionaryFromString(attempsSplitted[1], (strInt) => { return int.Parse(strInt); });
            HeroDungeonAttempStats heroAttemptStats = new HeroDungeonAttempStats() 
            { 
                totalAttempts = int.Parse(heroAttempt["totalAttempts"]),
                dungeonAttempts = specHeroAttempts
            };
            heroDungeonAttempts.Add(heroAttempt["heroId"], heroAttemptStats);
        }
    }

    /// <summary>
    /// Unknown heroes, and battles unknown to a hero, read as 0 attempts instead of throwing.
    /// </summary>
    public int GetTotalDungeonAttemptsForSpecifiedHero(string heroId)
    {
        if (heroDungeonAttempts.ContainsKey(heroId)) 
            return heroDungeonAttempts[heroId].totalAttempts;
        return 0;
    }

    public int GetSpecifiedDungeonAttemptsForSpecifiedHero(string heroId, string battleId)
    {
        if (heroDungeonAttempts.ContainsKey(heroId))
        {
            HeroDungeonAttempStats heroAttempt = heroDungeonAttempts[heroId];
            if (heroAttempt.dungeonAttempts.ContainsKey(battleId)) 
                return heroAttempt.dungeonAttempts[battleId];
            else 
                return 0;
        }
        else 
            return 0;
    }
    #endregion

    public void HandleDeserialization()
    {
        SetHeroDungeonAttemptsPacked(heroDungeonAttemptsPacked);
    }
}
