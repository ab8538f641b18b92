/*
 * Pools PYAudioPlayer objects by sound name as children of this singleton. Clips are loaded from
 * Resources under Sounds/, and a shared mute flag is applied. GetPlayer returns a free pooled
 * player or creates a new one. RemovePlayer takes a player out of its pool, unloads its clip and
 * destroys its object. Setting mute pushes the flag to the sources of all pooled players.
 */
using UnityEngine;
using System.Collections.Generic;

public class PYAudioController : Singleton<PYAudioController>
{
    public Dictionary<string, List<PYAudioPlayer>> players = new Dictionary<string, List<PYAudioPlayer>>();

    [SerializeField]
    private bool _mute;

    public bool mute
    {
        set
        {
            _mute = value;

            foreach (var group in players.Values)
            {
                foreach (var player in group)
                {
                    // The null checks skip pooled players whose objects or sources no longer
                    // exist.
                    if (player != null && player.source != null)
                    {
                        player.source.mute = _mute;
                    }
                }
            }
        }

        get
        {
            return _mute;
        }
    }

    public PYAudioPlayer GetPlayer(string name, bool reuseInactive = true)
    {
        PYAudioPlayer p = null;

        List<PYAudioPlayer> pList = null;
        players.TryGetValue(name, out pList);

        if (pList == null)
        {
            pList = new List<PYAudioPlayer>();
            players[name] = pList;
        }
        else if (reuseInactive)
        {
            foreach (var player in pList)
            {
                // A player counts as free when its source time is zero. The loop has no break, so
                // the last such player in the list is the one returned.
                if (player.source.time == 0)
                {
                    p = player; 
                }
            }
        }

        if (p == null)
        {
            GameObject obj = new GameObject(name, typeof(AudioSource), typeof(PYAudioPlayer));
            obj.transform.SetParent(this.transform, false);

            p = obj.GetComponent<PYAudioPlayer>();
            
            AudioSource source = p.source;
            
            var audioclip = Resources.Load<AudioClip>("Sounds/" + name);

            if (audioclip != null)
            {
                source.clip = audioclip;
                source.clip.LoadAudioData();
                // Reset rewinds the source and sets its fade volume to zero, so a new player stays
                // silent until Play fades it in.
                p.Reset();
            }
            // A new player takes the current flag here, because the mute setter only reaches
            // players that already exist.
            source.mute = _mute;

            pList.Add(p);
        }

        return p;
    }

    public void RemovePlayer(PYAudioPlayer player)
    {
        var pList = players[player.name];

        if (pList != null)
        {
            pList.Remove(player);
        }

        Resources.UnloadAsset(player.source.clip);
        Destroy(player.gameObject);
    }
}
