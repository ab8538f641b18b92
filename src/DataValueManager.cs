/*
 * Keeps one float per enum member name, seeded by CSV rows and OnLoad and changed through
 * SetValue. Rows loaded from the CSV are marked non-persistent, so Save writes only the other enum
 * members and Restore reads only those. Every real change fires OnValueChangedDifference first
 * (only if the key already existed) and then OnValueChanged, which is how other managers follow
 * game statistics. The bool and int accessors are wrappers over the float store.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

//数值持久化数据管理
public class DataValueManager<Instance, T> : DataManager<Instance> where Instance : DataManager<Instance> where T : struct, IConvertible
{
    public delegate void delegateOnValueChanged(T type, float value);

    public delegate void delegateOnValueChangedDifference(T type, float value, float difference);

    /// <summary>
    /// Fires only when an existing value really changes, before the store is updated. The
    /// difference is new minus old: going from 3 to 5 passes (5, 2).
    /// </summary>
    public delegateOnValueChangedDifference OnValueChangedDifference;

    /// <summary>
    /// Fires after the store is updated, on every real change, including the first time a key is
    /// set.
    /// </summary>
    public delegateOnValueChanged OnValueChanged;

    //非持久化数值
    private List<string> NonPersistantValues = new List<string>();

    //每次登陆都需要从CSV表里重新加载的数据
    private List<string> ResetValues = new List<string>();
    //float格式的数据集，GameValueType的字符串作为这个列表的key
    private Dictionary<string, float> dict = new Dictionary<string, float>();


    //===数据操作===

    //[bool格式]取出指定项的值
    public bool GetBool(T type)
    {
        float value = GetValue(type);
        // Only positive values count as true; 0 and negative values are false.
        return value > 0;
    }
            

    //[int格式]取出指定项的值
    public int GetInt(T type)
    {
        float value = GetValue(type);
        // The cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
        return (int)value;
    }
            

    //[float格式]取出指定项的值
    public float GetValue(string typeString)
    {
        // Any read before Load completes logs an error and returns 0; after Load, an unknown key
        // also returns 0.
        if (!isLoaded)
        {
            Debug.LogError(string.Format("Load {0} first!", GetType().ToString()));
            return 0f;
        }

        var key = typeString;
        if (!dict.ContainsKey(key))
            return 0.0f;

        return dict[key];
    }

    public float GetValue(T type)
    {
        return GetValue(type.ToString());
    }
            

    //给指定项增加指定值
    public void AddValue(T type, float amount)
    {
        // This is a read-modify-write, and a missing key counts as 0, so the first AddValue of 1
        // stores 1.
        SetValue(type, GetValue(type) + amount);
    }
           

    //给指定项设置指定值
    public void SetBool(T type, bool value)
    {
        SetValue(type, value ? 1f : 0f);
    }
            

    //给指定项设置指定值
    public void SetInt(T type, int value)
    {
        SetValue(type, value);
    }
            

    //给指定项设置指定值
    public void SetValue(T type, float value)
    {
        var typeString = type.ToString();

        bool doesItemExist = dict.ContainsKey(typeString);

        // Setting the current value again returns early, and neither callback fires.
        if (doesItemExist && dict[typeString] == value)
            return;

        if (doesItemExist)
        {
            float difference = value - dict[typeString];
            if (OnValueChangedDifference != null)
                OnValueChangedDifference(type, value, difference);
        }

        dict[typeString] = value;

        if (OnValueChanged != null)
            OnValueChanged(type, value);
    }

    //解析CSV表格数据
    protected override void OnLoadCSVItem(Dictionary<string, string> dict)
    {
        // A row without an ID column gives a null key, and the dictionary indexer then throws
        // ArgumentNullException.
        string id = GetString(dict, DataConstants.DataType.ID.ToString());

        float value = GetFloat(dict, DataConstants.DataType.VALUE.ToString());

        this.dict[id] = value;

        // A repeated ID is added twice, which makes no difference to the Contains checks.
        NonPersistantValues.Add(id);
    }

    //启动后被Save()
    protected override void OnSave(ref JSONNode node)
    {
        //GameValueType：反射，拿到一个因为游戏每个枚举类型的数组
        foreach (var t in PYUtil.GetEnumArray<T>())
        {
            //如果非持久化数据里没有，则以这个索引为KEY，建一个以当前枚举值为数据的数据对
            if (!NonPersistantValues.Contains(t.ToString()))
            {
                string key = t.ToString();
                // Values are stored as strings; Restore reads them back with AsFloat.
                node[key] = GetValue(t).ToString();
            }
        }

        // The base then saves any registered items under their GameObject names.
        base.OnSave(ref node);
    }

    //启动后被Restore()
    protected override void OnRestore(ref JSONNode node)
    {
        //GameValueType：反射，拿到一个因为游戏每个枚举类型的数组
        foreach (var t in PYUtil.GetEnumArray<T>())
        {
            if (!NonPersistantValues.Contains(t.ToString()))
            {
                //如果非持久化数据里没有，则读取原有数据，如果原有数据不为空，则更新。
                string key = t.ToString();

                // Keys absent from storage keep their CSV or OnLoad defaults. Restored values go
                // through SetValue, so listeners hear about every one that differs.
                var jEntry = node[key];
                if (jEntry != null)
                {
                    SetValue(t, jEntry.AsFloat);
                }
            }
        }

        base.OnRestore(ref node);
    }
            

    //启动后被Reset()
    protected override void OnReset()
    {
        // Removes each key listed in ResetValues from the stored node, so the next Restore falls
        // back to loaded defaults for them.
        var node = GetJSONNode();

        foreach (var key in ResetValues)
        {
            node.Remove(key);
        }

        base.OnReset();
    }
}
