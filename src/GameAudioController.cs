/*
 * Tracks music and sound-effect players obtained from PYAudioController and keeps their volume in
 * step with two settings. Start subscribes to GameValueManager changes and then reads the stored
 * music and sound volumes. Those values go through the property setters, so every player already
 * tracked is updated. Players join the lists through GetMusic or GetSoundEffect and leave through
 * RemovePlayer. UI sounds join through GetUIAudio and follow the sound-effect volume.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GameAudioController : Singleton<GameAudioController>
{
    [SerializeField] private float _musicVolume = 1f;
    
    [SerializeField] private float _soundEffectVolume = 1f;
    
    [SerializeField]private List<PYAudioPlayer> soundEffectList = new List<PYAudioPlayer>();
    
    [SerializeField]private List<PYAudioPlayer> musicList = new List<PYAudioPlayer>();

    [SerializeField]private List<UIPlaySound> uiEffectList = new List<UIPlaySound>();

    /// <summary>
    /// Assigning a value pushes it to every player in musicList at once, so a player follows later
    /// changes only while it stays in that list.
    /// </summary>
    public float musicVolume { get { return _musicVolume; } set { _musicVolume = value; updateMusicVolume();  } }

    public float soundEffectVolume { get { return _soundEffectVolume; } set { _soundEffectVolume = value; updateSoundVolume();  } }

    /// <summary>
    /// Sets the player's volume to the current music volume and its baseVolume to the caller's
    /// value. The Contains check keeps a reused player from being listed twice.
    /// </summary>
    public PYAudioPlayer GetMusic(string name,bool isLoop =true,float volume=1f)
    {
       
        PYAudioPlayer player = PYAudioController.instance.GetPlayer(name, true);
        player.volume = musicVolume;
        player.baseVolume = volume;
        player.source.loop = isLoop;
        if (!musicList.Contains(player))
        {
            musicList.Add(player);
        }
        
        return player;
    }

    public PYAudioPlayer GetSoundEffect(string name, bool isLoop=false,float volume = 1f)
    {
       
        PYAudioPlayer player = PYAudioController.instance.GetPlayer(name, true);
        player.volume = soundEffectVolume;
        player.baseVolume = volume;
        player.source.loop = isLoop;
        if (!soundEffectList.Contains(player))
        {
            soundEffectList.Add(player);
        }
        
        return player;
    }

    /// <summary>
    /// Loads the clip from Resources under the Sounds folder by name. It then registers the
    /// component so later sound-volume changes reach it; no duplicate check is made here.
    /// </summary>
    public void GetUIAudio(UIPlaySound sound,string name)
    {
        sound.audioClip = Resources.Load<AudioClip>("Sounds/" +name);
        sound.volume = soundEffectVolume;
        uiEffectList.Add(sound);
    }

    void Start()
    {
        GameValueManager.instance.OnValueChanged += this.OnGameValueChanged;
        musicVolume = GameValueManager.instance.GetValue(GameValueManager.GameValueType.MUSIC_VOLUME);
        soundEffectVolume = GameValueManager.instance.GetValue(GameValueManager.GameValueType.SOUND_VOLUME);
    }

    void updateSoundVolume()
    {
       
        foreach (PYAudioPlayer player in soundEffectList)
        {
            player.volume = soundEffectVolume;
        }
        foreach (UIPlaySound uiSound in uiEffectList)
        {
            uiSound.volume = soundEffectVolume;
        }
    }

    void updateMusicVolume()
    {
       
        foreach (PYAudioPlayer player  in musicList)
        {
            player.volume = musicVolume;
        }
    }

    //触发
    void OnGameValueChanged(GameValueManager.GameValueType type, float value)
    {
        // Value types other than the two volumes are ignored.
        switch (type)
        {
            case GameValueManager.GameValueType.MUSIC_VOLUME:
                musicVolume = value;
                break;
            case GameValueManager.GameValueType.SOUND_VOLUME:
                soundEffectVolume = value;
                break;
        }
    }

    /// <summary>
    /// Removes the player from both lists, because it does not record which one held it, then
    /// passes it on to PYAudioController.RemovePlayer.
    /// </summary>
    public void RemovePlayer(PYAudioPlayer player)
    {
        musicList.Remove(player);
        soundEffectList.Remove(player);
        PYAudioController.instance.RemovePlayer(player);
    }
}
