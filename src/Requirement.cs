/*
 * One goal component holding a type, target values, progress, info strings and a completion flag.
 * Its setters fire delegates that RequirementManager uses to hook game events and to react to
 * restores. A requirement completes once progress reaches its first value. Complete acts only once
 * and only while progress is enabled, and after completion the progress setter ignores new values.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Requirement : MonoBehaviour
{
    public delegate void delegateOnProgressChanged(Requirement requirement);

    public delegate void delegateOnComplete(Requirement requirement);

    public delegate void delegateOnTypeChanged(Requirement requirement);

    public delegate void delegateOnInfoChanged(Requirement requirement);

    public delegate void delegateOnPostLoad(Requirement requirement);

    public delegateOnProgressChanged OnTypeChanged;

    public delegateOnInfoChanged OnInfoChanged;

    public delegateOnPostLoad OnPostRestore;

    public delegateOnProgressChanged OnProgressChanged;

    private delegateOnComplete _OnComplete;

    public bool isComplete;

    [SerializeField]
    string _description;

    [SerializeField]
    RequirementManager.RequirementType _type;

    [SerializeField]
    float _progress;

    [SerializeField]
    bool _isProgressEnabled = true;

    private bool _isProgressEnabledSet = false;

    [SerializeField]
    public List<string> info = new List<string>();

    [SerializeField]
    List<float> values = new List<float>();

    [SerializeField]
    List<string> valueStrings = new List<string>();


    // 当前requirement进度完整时调用
    public delegateOnComplete OnComplete
    {
        get
        {
            return _OnComplete;
        }

        // Assigning a callback (including via +=) re-checks progress right away, so a requirement
        // already at its target completes immediately and fires the new callback.
        set
        {
            _OnComplete = value;
            UpdateProgress();
        }
    }

    //该requirement进度是否可以增加
    public bool isProgressEnabled
    {
        get
        {
            return _isProgressEnabled;
        }

        set
        {
            // The first assignment always fires OnProgressChanged, even with an unchanged value;
            // later assignments fire only on change.
            if (_isProgressEnabled != value || !_isProgressEnabledSet)
            {
                _isProgressEnabledSet = true;
                _isProgressEnabled = value;

                if (OnProgressChanged != null)
                    OnProgressChanged(this);
            }
        }
    }

    //该requirement的描述（如：杀掉n个敌人可以开启那扇锁着的门）
    public string description
    {
        get
        {
            // Fills the template with the target value and the info strings.
            return DataConstants.GetDescriptionString(_description, value, info);
        }
        set
        {
            _description = value;
        }
    }

    //该requirement的实时进度描述（如：已杀掉x个敌人）
    public string progressString
    {
        get
        {
            //不管当前的进度是否有效，进度字符串描述都可得到
            return DataConstants.GetDescriptionString(_description, progress, info);
        }
    }

    //该requirement的类型
    public RequirementManager.RequirementType type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;

            // OnTypeChanged runs first, and RequirementManager hooks event handlers there; then
            // completion is checked against the target.
            UpdateType();
            UpdateProgress();
        }
    }

    public float value
    {
        get
        {
            if (values.Count > 0)
                return values[0];

            // With no values, the target defaults to 1.
            return 1;
        }
    }

    public string valueString
    {
        get
        {
            if (valueStrings.Count > 0)
                return valueStrings[0];

            return string.Empty;
        }
    }

    //记录requirement发生的值，和该值对应的字符串描述
    public void AddValue(string value)
    {
        if (string.IsNullOrEmpty(value))
            return;
        
        float v;

        // Unparsable text gives 0, and the clamp lifts anything below 1 to 1: "abc" and "0.5" both
        // become 1 and "5" stays 5. The raw text is still kept for valueString.
        float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);

        v = Mathf.Clamp(v, 1, float.MaxValue);

        //一个requirement的value和value的字符串可以记录多个
        valueStrings.Add(value);
        values.Add(v);
    }

    //当前requirement的进度
    public float progress
    {
        get
        {
            return _progress;
        }
        set
        {
            // Progress freezes while disabled and once complete.
            if (!isProgressEnabled || isComplete)
            {
                return;
            }

            _progress = value;
            // The completion check runs before listeners hear the new progress, so OnComplete may
            // fire before OnProgressChanged.
            UpdateProgress();

            if (OnProgressChanged != null)
                OnProgressChanged(this);
        }
    }

    //完成当前requirement
    public void Complete()
    {
        if (!isComplete && isProgressEnabled)
        {
            isComplete = true;
            if (OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }

    public void Reset()
    {
        // Writes the fields directly, so no callbacks fire and completion is not checked again.
        _progress = 0;
        isComplete = false;
    }

    public void PostRestore()
    {
        // Info listeners run before the post-restore callback.
        UpdateInfo();
        UpdatePostRestore();
    }

    public void ResetInfo()
    {
        info.Clear();
        UpdateInfo();
    }

    //update是和状态相关的函数，以on开头的函数是事件
    void UpdateProgress()
    {
        // Reaching the target exactly is enough: with a value of 10, a progress of 10 completes.
        if (progress >= value)
        {
            Complete();
        }
    }

    void UpdateType()
    {
        if (OnTypeChanged != null)
        {
            OnTypeChanged(this);
        }
    }

    void UpdateInfo()
    {
        // The callbacks fire only when info is empty; if restored info exists, they are skipped.
        if (info.Count > 0)
        {
            return;
        }
        if(OnInfoChanged!=null)
        {
            OnInfoChanged(this);
        }
        if (OnProgressChanged != null)
        {
            OnProgressChanged(this);
        }
    }

    void UpdatePostRestore()
    {
        if (OnPostRestore != null)
            OnPostRestore(this);
    }

    bool CompareInfo(int infoIndex, string infoValue)
    {
        // The bounds check keeps an index beyond the list from throwing and returns false instead.
        return infoIndex < info.Count && info[infoIndex] == infoValue;
    }
}
