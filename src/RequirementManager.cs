/*
 * Creates Requirement children from CSV-style rows and hooks each one to game events by type. It
 * persists each requirement's progress, completion flag, enabled flag and info under its
 * GameObject name. A row's keys are REQ_TYPE, REQ_VALUE, REQ_VALUE_1 and so on, plus
 * REQ_DESCRIPTION, with an optional "_n" index after TYPE and VALUE.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class RequirementManager : DataManager<RequirementManager>
{
    //===requirement的各类型定义===

    public enum RequirementType
    {
        REQ_NONE,
        REQ_GAMEVALUE,
        REQ_SCORE,
        REQ_SCORE_DEATH,
        REQ_TIME,
        REQ_COIN_GAME,
        REQ_SHAPES,
        REQ_PLAYS,
        REQ_SHARES,
        REQ_UNLOCK_CHARACTER,
    }

    //requirement的type的通用前缀：REQ_
    string RequirementString
    {
        get
        {
            return "REQ_";
        }
    }


    //根据requirement的类型注册对应的游戏事件
    void OnRequirementInit(Requirement req)
    {
        // REQ_SCORE, REQ_TIME, REQ_COIN_GAME, REQ_SHARES and REQ_NONE subscribe to nothing here,
        // so they advance only through outside progress changes or Complete.
        switch (req.type)
        {
            case RequirementType.REQ_SCORE:
                break;
            case RequirementType.REQ_TIME:
                break;
            case RequirementType.REQ_COIN_GAME:
                break;
            case RequirementType.REQ_SHAPES:
                Singleton<ETCGameController>.instance.player.OnHitShape += (hitFail, shape) =>
                {
                    if (!hitFail)
                        req.progress += 1;
                };
                break;
            case RequirementType.REQ_PLAYS:
                // STATS_GAMES changes once per game over, so each change counts one play.
                Singleton<GameValueManager>.instance.OnValueChanged += (gameValueType, value) =>
                {
                    if (gameValueType == GameValueManager.GameValueType.STATS_GAMES)
                        req.progress += 1;
                };
                break;
            case RequirementType.REQ_SHARES:
                break;
            case RequirementType.REQ_UNLOCK_CHARACTER:
                Singleton<ETCCharacterManager>.instance.OnCharacterUnlocked += character =>
                {
                    // The character index is compared with the first target value, a float.
                    if (character.index == req.value)
                        req.Complete();
                };
                break;
            case RequirementType.REQ_SCORE_DEATH:
                Singleton<GameValueManager>.instance.OnValueChanged += (gameValueType, value) =>
                {
                    // The check runs when the games counter changes, and completes only if the
                    // current score equals the target exactly.
                    if (gameValueType == GameValueManager.GameValueType.STATS_GAMES &&
                        Singleton<GameValueManager>.instance.GetValue(GameValueManager.GameValueType.CURRENT_SCORE) == req.value)
                        req.Complete();
                };
                break;
            case RequirementType.REQ_GAMEVALUE:
                Singleton<GameValueManager>.instance.OnValueChanged += (gameValueType, value) =>
                {
                    // The first value string names a GameValueType member; any positive value of
                    // that member completes the requirement.
                    if (gameValueType.ToString() == req.valueString && value > 0f)
                        req.Complete();
                };
                break;
        }
    }

    void OnRequirementInfoChanged(Requirement req)
    {
    }

    void OnRequirementRestore(Requirement req)
    {
    }

    // 传入csv表里一行requirement的描述（一行只能配置一个Requirement），load每一条Requirement
    public Requirement GetRequirement(Dictionary<string, string> data)
    {
        // This checks the singleton instance's loaded flag, not this object's.
        if (!Singleton<RequirementManager>.instance.isLoaded)
        {
            Debug.LogError(name + ": initialise first!");
            return null;
        }
        
        return CreateItemFromData(data);
    }

    // 传入csv表里一行requirement的描述，此函数创建Requirement对象
    Requirement CreateItemFromData(Dictionary<string, string> data, int index = -1)
    {
        // Only a positive index adds a suffix: 2 gives "_2", while the default -1 and 0 give none.
        string indextStr = index > 0 ? "_" + index : string.Empty;
        
        //解析出requirement的类型
        RequirementType type = GetTypeData<RequirementType>(data, RequirementString + DataConstants.DataType.TYPE + indextStr);

        //如果解析到的类型为空，则跳过创建功能
        if (type == RequirementType.REQ_NONE)
            return null;

        //创建Requirement GameObject
        Requirement requirement = AddItem<Requirement>(itemDictionary.Count + "_" + type.ToString());

        //读取持久化数据时回调
        requirement.OnPostRestore += OnRequirementRestore;

        // This is subscribed before the type is set so that the type setter below triggers
        // OnRequirementInit.
        requirement.OnTypeChanged += OnRequirementInit;

        requirement.OnInfoChanged += OnRequirementInfoChanged;

        //如果数据里有当前item的value，那么就添加进去
        //一个Requirement可以有多个value
        for (int i = 0; i < 999; i++)
        {
            // Keys run REQ_VALUE, REQ_VALUE_1, REQ_VALUE_2 and so on, or REQ_VALUE_2_1 with an
            // index of 2. The first missing key stops the loop, so any gap ends the list.
            string key = RequirementString + DataConstants.DataType.VALUE + indextStr + (i == 0 ? string.Empty : "_" + i);
            if (data.ContainsKey(key))
            {
                requirement.AddValue(GetString(data, key));
            }
            else
            {
                break;
            }
        }

        //设置当前Requirement类型
        requirement.type = type;

        //设置该Requirement的描述
        requirement.description = GetString(data, RequirementString + DataConstants.DataType.DESCRIPTION);

        return requirement;
    }

    void delegatePrintOnRequirementMet(Requirement item)
    {
        Debug.Log("Requirement Met: " + item.name);
    }

    protected override void OnRequirementRestore()
    {
        // Every item here was created by AddItem<Requirement>, so the cast holds.
        foreach (var item in itemDictionary.Values)
            (item as Requirement).PostRestore();
    }

    protected override void OnSaveItem(MonoBehaviour i, ref JSONNode jItem)
    {
        var requirement = i as Requirement;
        jItem["PROGRESS"] = requirement.progress.ToString();
        jItem["COMPLETE"] = BoolString(requirement.isComplete);
        jItem["PROGRESS_ENABLED"] = BoolString(requirement.isProgressEnabled);

        for (int j = 0; j < requirement.info.Count; j++)
        {
            // Info entries are written as INFO_0, INFO_1 and so on, matching the contiguous read
            // in OnRestoreItem.
            jItem["INFO_" + j] = requirement.info[j];
        }
    }

    protected override void OnRestoreItem(MonoBehaviour i, ref JSONNode jItem)
    {
        var requirement = i as Requirement;

        //恢复持久化数据时，如果当前Requirement里还存有info信息，则将其存入到info列表里
        for (int j = 0; j < 999; j++)
        {
            JSONNode jInfoNode = jItem["INFO_" + j];
            if (jInfoNode != null)
            {
                // Restored info is appended to whatever the requirement already holds.
                requirement.info.Add(jInfoNode);
            }
            else
            {
                break;
            }
        }

        // Progress goes through its setter, so the current enabled and complete flags still apply
        // and the setter may complete the requirement; the stored flag then overwrites isComplete
        // directly.
        requirement.progress = jItem["PROGRESS"].AsFloat;
        requirement.isComplete = jItem["COMPLETE"].AsBool;
        requirement.isProgressEnabled = jItem["PROGRESS_ENABLED"].AsBool;
    }
}
