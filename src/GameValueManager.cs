/*
 * Concrete value manager for GameValueType, loaded from the "GameValues" table. OnLoad sets
 * defaults and subscribes to player, game state, character and currency events. Those handlers
 * keep the STATS_* counters up to date, so the ETCGameController, ETCCharacterManager and
 * CurrencyManager singletons must exist when Load runs. Other methods fill description templates,
 * select a character, pay out round coins and record high scores.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class GameValueManager : DataValueManager<GameValueManager, GameValueManager.GameValueType>
{
    //GameValueType为玩家自有数据，后续代码可直接使用enum对象表访问！
    public enum GameValueType
    {
        NONE,
        NC = NONE,                  // no counter: a GameCenter leaderboard that tracks no value
        MUSIC_VOLUME,               // 背景音乐音量
        SOUND_VOLUME,               // 音效音量
        IS_INITIALIZED,
        IS_TUTORIAL_COMPLETE,       // 玩家是否完成过教程
        IS_NOTIFICATION_PROMPTED,   // 提示过玩家是否开启推送消息
        IS_NOTIFICATION_ENABLED,    // 玩家是否开启推送消息服务
        IS_PARTICLE_ENABLED,        // 玩家是否启用粒子特效
        IS_RATED,                   // 玩家是否在应用中心为游戏打分
        CURRENT_SCORE,              // 当前游戏分数
        CURRENT_COINS,              // 当前单局游戏所获金币
        CHARACTER_INDEX,            // 当前选中人物
        STATS_BEST_SCORE,           // 历史最高分
        STATS_TOTAL_SCORE,          // 历史总分数
        STATS_AVERAGE,              // 历史平均分数
        STATS_TOTAL_COINS,          // 历史总金币
        STATS_CHARACTERS,           // 当前拥有的人物数量
        STATS_SQUARE,               // 历史击中方块的次数
        STATS_TRIANGLE,             // 历史击中三角形的次数
        STATS_GAMES,                // 游戏总局数
        STATS_TIME,                 // 游戏总时间
        MUSIC_INDEX,                // 当前播放的背景音乐
        LOTTERY_PLAYS,
        GIFT_CLAIMS,
        TUTORIAL_DEATHS,
        IS_LOGGEDIN_PLAY_SERVICES,
    }

    //形状列表
    Dictionary<ETCConstants.ShapeType, GameValueType> shapeTypes = new Dictionary<ETCConstants.ShapeType, GameValueType>();

    /// <summary>
    /// 处理一下正在显示的字符串，将里面GameValueType变量替换为实际值
    /// </summary>
    /// <param name="desc"></param>
    /// <returns></returns>
    public string DescriptionString(string desc)
    {
        foreach (GameValueType type in PYUtil.GetEnumArray<GameValueType>())
        {
            string key = "{" + type.ToString() + "}";
            // Each "{NAME}" is replaced by that value as an int. For example, "Best
            // {STATS_BEST_SCORE}" with 42.7 stored becomes "Best 42"; placeholders with unknown
            // names are left untouched.
            desc = desc.Replace(key, GetInt(type).ToString());
        }
        return desc;
    }

    //指明CSV文件的去向 => "GameValues.csv"
    protected override void OnLoadCSV()
    {
        csvFilename = "GameValues";
    }

    //将会在进入游戏时，被Load()函数调用
    protected override void OnLoad()
    {
        // These defaults overwrite any CSV values for the same keys, and a later Restore
        // overwrites them again for persistent keys.
        SetValue(GameValueType.MUSIC_VOLUME, 1f);
        SetValue(GameValueType.SOUND_VOLUME, 1f);
        SetValue(GameValueType.CHARACTER_INDEX, 1f);
        SetBool(GameValueType.IS_PARTICLE_ENABLED, true);

        foreach (var shape in PYUtil.GetEnumArray<ETCConstants.ShapeType>())
        {
            try
            {
                // A shape named Square would map to STATS_SQUARE. Shapes without a matching member
                // make Enum.Parse throw, and the empty catch leaves them unmapped.
                shapeTypes[shape] = (GameValueType)System.Enum.Parse(typeof(GameValueType), string.Format("STATS_{0}", shape.ToString().ToUpper()));
            }
            catch
            {
            }
        }

        Singleton<ETCGameController>.instance.player.OnHitShape +=
        (fail, shape) =>
        {
            if (!fail)
            {
                // A successful hit on an unmapped shape throws KeyNotFoundException here. Every
                // successful hit also adds 1 to the total score.
                AddValue(shapeTypes[shape.type], 1f);
                AddValue(GameValueType.STATS_TOTAL_SCORE, 1f);
            }
        };
        Singleton<ETCGameController>.instance.OnGameStateChanged += 
        state =>
        {
            if (state == ETCGameController.GameState.GameOver)
            {
                AddValue(GameValueType.STATS_GAMES, 1f);
                // Games are counted first, so the divisor is at least 1. The division is integer:
                // a total of 25 over 4 games stores 6.
                SetInt(GameValueType.STATS_AVERAGE, GetInt(GameValueType.STATS_TOTAL_SCORE) / GetInt(GameValueType.STATS_GAMES));
            }
        };
        Singleton<ETCCharacterManager>.instance.OnCharacterUnlocked +=
        character =>
        {
            // The count is rebuilt from the whole list rather than incremented, so repeated unlock
            // events cannot overcount.
            int unlockedCount = 0;
            foreach (var c in Singleton<ETCCharacterManager>.instance.characterList)
            {
                if (c.isUnlocked)
                    unlockedCount++;
            }
            SetInt(GameValueType.STATS_CHARACTERS, unlockedCount);

        };
        Singleton<CurrencyManager>.instance.OnCurrencyChanged +=
        (type, amount) =>
        {
            // Only gains are counted, truncated to whole coins; spending leaves the total alone.
            if (amount > 0)
                AddValue(GameValueType.STATS_TOTAL_COINS, (int)amount);
        };

        // Each run of the callback scheduled through PYUtil.Invoke adds 1 to STATS_TIME.
        PYUtil.Invoke(this,() => { AddValue(GameValueType.STATS_TIME, 1f); }, 0f, 1f);

        base.OnLoad();
    }

    /// <summary>
    /// 根据角色列表里的索引选中指定角色
    /// </summary>
    /// <param name="index"></param>
    public void SelectCharacter(int index)
    {
        SetInt(GameValueType.CHARACTER_INDEX, index);
    }

    public void GainCurrentCoins()
    {
        // The round's coins are truncated to an int before being paid out.
        Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, GetInt(GameValueType.CURRENT_COINS), null);
    }

    /// <summary>
    /// 更新最高分记录并提交到 Leaderboard
    /// </summary>
    /// <returns></returns>
    public bool SubmitHighScore()
    {
        int best = GetInt(GameValueType.STATS_BEST_SCORE);
        int current = GetInt(GameValueType.CURRENT_SCORE);

        // The comparison is strict, so tying the best score neither updates it nor submits to the
        // leaderboard.
        bool isNewHighScore = current > best;

        if (isNewHighScore)
        {
            SetInt(GameValueType.STATS_BEST_SCORE, current);
            Singleton<LBProfileManager>.instance.SubmitToLeaderboard(current, LeaderboardConstants.LBCategory.Default);
        }

        // The score is logged to analytics whether or not it is a new best.
        AnalyticsManager.Instance.LogScore(current);

        return isNewHighScore;
    }
}
