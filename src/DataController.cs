/*
 * Stores game state as one encrypted JSON profile in PlayerPrefs and drives the save cycle of its
 * child components. Child MonoBehaviours take part by receiving Load, Save, Restore, PostRestore
 * and Reset messages. Each operation reloads the stored profile into data, lets the children edit
 * it, then encrypts and stores it again. Startup loads and restores, then autosaves every 60
 * seconds; losing focus or pausing saves and marks the start of offline time, and regaining focus
 * or resuming ends it.
 */
using UnityEngine;
using SimpleJSON;


public class DataController : Singleton<DataController> {

  public bool isReady = false;

  public JSONNode data;

  public string dataKey = "PROFILE_DATA";
  public string encryptionKey = "YOUR_ENCRYPTION_KEY";

  void Start() {
    LoadData();
    RestoreData();
    InvokeRepeating("AutoSave", 60f, 60f);
    TimeController.instance.Initialize();
    isReady = true;
  }

  void AutoSave() {
    if (isReady) {
      SaveData(false);
    }
  }

  void LoadData() {
    foreach (MonoBehaviour _script in this.transform.GetComponentsInChildren<MonoBehaviour>()) {
      _script.SendMessage("Load", SendMessageOptions.DontRequireReceiver);
    }
    
  }
  
  public void SaveData(bool offlineBegin = false) {
    GetProfile ();
    foreach (MonoBehaviour _script in this.transform.GetComponentsInChildren<MonoBehaviour>()) {
      _script.SendMessage("Save", SendMessageOptions.DontRequireReceiver);
    }
    if (offlineBegin) {
      TimeController.instance.OfflineBegin();
    }
    SetProfile ();
  }

  public void RestoreData() {
    GetProfile ();
    // Two passes, so every child has restored before any PostRestore runs.
    foreach (MonoBehaviour _script in this.transform.GetComponentsInChildren<MonoBehaviour>()) {
      _script.SendMessage("Restore", SendMessageOptions.DontRequireReceiver);
    }
    foreach (MonoBehaviour _script in this.transform.GetComponentsInChildren<MonoBehaviour>()) {
      _script.SendMessage("PostRestore", SendMessageOptions.DontRequireReceiver);
    }
    
  }

  public void ResetData() {
    GetProfile ();
    foreach (MonoBehaviour _script in this.transform.GetComponentsInChildren<MonoBehaviour>()) {
      _script.SendMessage("Save", SendMessageOptions.DontRequireReceiver);
      // Each child saves before it resets, then the scene is reloaded.
      _script.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
    }
    SetProfile ();
    Application.LoadLevel(Application.loadedLevel);
  }

  void GetProfile() {
    string rawData = PlayerPrefs.GetString(dataKey);

    // An empty stored string keeps whatever data already holds. Only a null result is replaced
    // with an empty object.
    if (!string.IsNullOrEmpty(rawData)) {
      data = JSON.Parse(StringCipher.Decrypt(rawData, encryptionKey));
    }

    if (data == null) {
      data = new JSONClass();
    }
  }
  
  void SetProfile() {
    string encData = StringCipher.Encrypt(data.ToString(), encryptionKey);
    PlayerPrefs.SetString(dataKey, encData);
  }

  void OnApplicationExit() {
    // isReady stops lifecycle events from saving before Start has finished loading and restoring.
    if (!isReady) {
      return;
    }
    SaveData(true);
  }

  void OnApplicationQuit() {
    if (!isReady) {
      return;
    }
    SaveData(true);
  }

  void OnApplicationFocus(bool didFocus) {
    if (!isReady) {
      return;
    }
    if (!didFocus) {
      SaveData(true);
    } else {
      TimeController.instance.OfflineEnd();
    }
  }
  
  void OnApplicationPause(bool didPause) {
    if (!isReady) {
      return;
    }
    if (didPause) {
      SaveData(true);
    } else {
      TimeController.instance.OfflineEnd();
    }
  }
}
