/*
 * Generic singleton base that fills a manager from a CSV table and moves its state to and from one
 * JSON node in DataController.data. Load must run first: it sets the JSON key and then calls the
 * OnLoadCSV, OnLoadCSVItem and OnLoad hooks, and Save and Restore log an error and do nothing
 * until that key exists. Child MonoBehaviours created through AddItem are registered by GameObject
 * name. By default, Save and Restore give each of them the sub-node stored under that name. The
 * Get* helpers turn CSV cells into typed values and fall back to defaults when a key is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

//持久化数据管理基类
public class DataManager<Instance> : Singleton<Instance> where Instance : Singleton<Instance>
{
    public bool isLoaded;
    public bool isRestored;
    string jsonKey;
    protected string csvFilename;                              //CSV文件名

    protected Dictionary<string, MonoBehaviour> itemDictionary = new Dictionary<string, MonoBehaviour>();

    protected List<MonoBehaviour> itemList = new List<MonoBehaviour>();

    //===数据加载===

    public void Load()
    {
        // The runtime type name of the concrete subclass, such as GameValueManager, becomes this
        // manager's slot in DataController.data, so each subclass keeps separate data.
        jsonKey = GetType().Name;

        // OnLoadCSV runs before the filename check so a subclass can set csvFilename there; if it
        // stays empty, no table is read and only OnLoad runs.
        OnLoadCSV();

        if (!string.IsNullOrEmpty(csvFilename))
        {
            var csvList = Singleton<CSVController>.instance.ReadCSVFile(csvFilename);
            // A null table means there are no rows to hand to OnLoadCSVItem, and loading carries
            // on.
            if (csvList != null)
                foreach (var dict in csvList)
                {
                    OnLoadCSVItem(dict);
                }
        }

        OnLoad();

        // The flag is set only after OnLoad returns, and DataValueManager.GetValue refuses reads
        // until then.
        isLoaded = true;
    }

    //===数据保存===

    public void Save()
    {
        // jsonKey is set only by Load, so calling Save earlier logs an error and writes nothing.
        if (string.IsNullOrEmpty(jsonKey))
        {
            Debug.LogError(name + ": NULL JSON KEY");
            return;
        }

        // Starting from the stored node keeps any keys that the save hooks do not overwrite.
        var node = GetJSONNode(); //取出数据

        if (node == null)
            node = new JSONClass();

        // Because the node is passed by ref, an override may replace it, and whatever it holds
        // afterwards is what gets stored.
        OnSave(ref node); //更新数值

        Singleton<DataController>.instance.data[jsonKey] = node; //数据上传
    }

    //恢复持久化数据

    public void Restore()
    {
        if (string.IsNullOrEmpty(jsonKey))
        {
            Debug.LogError(name + ": NULL JSON KEY");
            return;
        }

        var node = GetJSONNode();
        // If no stored data exists, the values from Load stay as they are, but the manager still
        // counts as restored.
        if (node != null) //如果存在持久化数据，恢复之
            OnRestore(ref node);

        isRestored = true;
    }

    /// <summary>
    /// This is a separate step after Restore; RequirementManager uses it to call PostRestore on
    /// every requirement once all stored data is back.
    /// </summary>
    public void PostRestore()
    {
        //被依赖了的数据，在恢复持久化数据时需要需要
        OnRequirementRestore();
    }


    // manually invoke to reset data manager
    public void Reset()
    {
        OnReset();
    }

    // 读取指定的csv表
    protected Dictionary<string, string>[] LoadCSV(string csvFilename)
    {
        // Reads any named table without changing csvFilename; an empty name returns null.
        if (!string.IsNullOrEmpty(csvFilename))
            return Singleton<CSVController>.instance.ReadCSVFile(csvFilename);

        return null;
    }


    //========================================
    //===内部函数[override][外部不要调用]===
    //========================================

    // CSV表加载完成后调用
    protected virtual void OnLoad()
    {
    }

    // 开始加载csv表
    protected virtual void OnLoadCSV()
    {
    }

    // 加载csv表单项
    protected virtual void OnLoadCSVItem(Dictionary<string, string> data)
    {
    }

    // save values when Save() is invoked
    protected virtual void OnSave(ref JSONNode node)
    {
        if (itemDictionary.Values.Count > 0)
        {
            foreach (var item in itemDictionary.Values)
            {
                //找到以该实体当前索引为KEY的那部分持久化数据
                var jItem = node[item.name];
                if (jItem == null)
                    jItem = new JSONClass();

                OnSaveItem(item, ref jItem);

                //将该实体相关的持久化数据更新到总的持久化数据中
                node[item.name] = jItem;
            }
        }
    }


    // restore values when Restore() is invoked
    protected virtual void OnRestore(ref JSONNode node)
    {
        foreach (var i in itemDictionary.Values)
        {
            //JEntry是以该实体当前索引为KEY的持久化数据中的某个值
            var jEntry = node[i.name];
            // Items with no stored entry keep their current state.
            if (jEntry != null)
            {
                OnRestoreItem(i, ref jEntry);
            }
        }
    }


    protected virtual void OnRequirementRestore()
    {
    }


    // reset values in data
    protected virtual void OnReset()
    {
    }


    // save the required data to item
    protected virtual void OnSaveItem(MonoBehaviour item, ref JSONNode jItem)
    {
    }


    // restore the required data from item
    protected virtual void OnRestoreItem(MonoBehaviour item, ref JSONNode jItem)
    {
    }

    //===列表操作函数[protected]===

    // add item
    protected T AddItem<T> (string name = null) where T : MonoBehaviour
    {
        if (string.IsNullOrEmpty(name))
        {
            // The default name comes from the count and the upper-cased type name. For example,
            // with two items already registered, a Requirement is named "2_REQUIREMENT".
            name = itemDictionary.Count + "_" + typeof(T).ToString().ToUpper();
        }

        // A registered name reuses that item's GameObject; any other name creates a new child of
        // this manager.
        var itemObject = GetContainer(name);
        var item = itemObject.GetComponent<T>();
        // The dictionary is updated only when the component is newly added, while itemList gets
        // the item on every call.
        if (item == null)
        {
            item = itemObject.AddComponent<T>();
            itemDictionary.Add(name, item);
        }
        itemList.Add(item);
        return item;
    }

    // get item from container
    public MonoBehaviour GetItem(string name)
    {
        // Empty or unknown names give null rather than throwing.
        if (string.IsNullOrEmpty(name))
            return null;

        if (itemDictionary.ContainsKey(name))
            return itemDictionary[name];

        return null;
    }

    // get index from item
    public int GetItemIndex(string name)
    {
        // An unregistered name throws KeyNotFoundException from the dictionary lookup.
        return itemList.IndexOf(itemDictionary[name]);
    }

    //取出指定index的item
    public MonoBehaviour GetItemAtIndex(int index)
    {
        // An index outside itemList throws ArgumentOutOfRangeException.
        return itemList[index];
    }

    // get or create container
    GameObject GetContainer(string name)
    {
        if (itemDictionary.ContainsKey(name))
            return itemDictionary[name].gameObject;
        else
        {
            // The nested initializer sets the parent of the new object's own transform, so the
            // container appears under this manager.
            return new GameObject
            {
                transform = { parent = this.gameObject.transform },
                name = name
            };
        }
    }

    //===CSV表格数据解析 [protected] ===
    //本游戏中，CSV表格内单项数据格式为：{索引}_{类型}

    //将字符串型数据转化为float型数据
    protected float GetFloat(Dictionary<string, string> dict, string key)
    {
        // A missing key or an unparsable cell gives 0. The invariant culture means "1.5" parses
        // the same on every device locale.
        float result = 0f;
        if (dict.ContainsKey(key))
            float.TryParse(dict[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);

        return result;
    }

    //将字符串型数据转化为double数据
    protected double GetDouble(Dictionary<string, string> dict, string key)
    {
        double result = 0.0;
        if (dict.ContainsKey(key))
            double.TryParse(dict[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);

        return result;
    }

    //将字符串型数据转化为int型数据
    protected int GetInt(Dictionary<string, string> dict, string key)
    {
        // Unlike GetFloat, this parses with the current culture's default rules; failure gives 0.
        int result = 0;
        if (dict.ContainsKey(key))
            int.TryParse(dict[key], out result);

        return result;
    }

    protected string GetString(Dictionary<string, string> dict, string key)
    {
        // Returns null for a missing key, unlike an empty cell, which returns "".
        if (dict.ContainsKey(key))
            return dict[key];
        else
            return null;
    }

    protected bool GetBool(Dictionary<string, string> dict, string key)
    {
        // Any non-empty cell counts as true, including "0" or "false".
        if (dict.ContainsKey(key) && !string.IsNullOrEmpty(dict[key]))
            return true;
        else
            return false;
    }

    //泛型来解析表内 类型 列
    protected T GetTypeData<T>(Dictionary<string, string> dict, string key = null)
    {
        if (key == null)
            key = DataConstants.DataType.TYPE.ToString();

        string type = GetString(dict, key);
        // An empty or missing type cell gives default(T), the enum's zero member, for example
        // REQ_NONE.
        if (string.IsNullOrEmpty(type))
            return default(T);

        var value = default(T);
        // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not in T.
        value = (T)System.Enum.Parse(typeof(T), type);
        return value;
    }

    protected string BoolString(bool theBool)
    {
        // Produces "True" or "False", which SimpleJSON's AsBool reads back on restore.
        return theBool ? bool.TrueString : bool.FalseString;
    }

    protected JSONNode GetJSONNode()
    {
        // Depends on jsonKey, which Load sets.
        return Singleton<DataController>.instance.data[jsonKey];
    }

}
