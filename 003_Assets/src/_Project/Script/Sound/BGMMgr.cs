/*
 * Reference-counts background music requests so that several actors can ask for the same track,
 * which is unregistered only when its last actor releases it. Each track id maps to a BGM_Info
 * holding its priority and requesting actors. PlayBGM switches music only when the new track
 * outranks the one playing, or when the playing one is untracked. StopBGM falls back to the
 * highest-priority track still registered, and StopAll stops the music and forgets every
 * registration.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BGM_Priority
{
    public string audio_id = string.Empty;
    public int priority = 1;

    public BGM_Priority(string id, int p)
    {
        audio_id = id;
        priority = p;
    }
}

public class BGMMgr 
{
    #region -- Classes --

    /// <summary>
    /// The priority is fixed at first registration. Later PlayBGM calls for the same id only add
    /// actors and ignore their priority.
    /// </summary>
    private class BGM_Info
    {
        #region -- Public Variables --
        public int priority = -1;
        #endregion //-- Public Variables --


        #region -- Private Variables --
        private List<Object> refActors = new List<Object>();
        #endregion //-- Private Variables --


        #region -- Constructor --

        public BGM_Info(Object actor, int priority)
        {
            this.priority = priority;
            refActors.Add(actor);
        }

        #endregion //-- Constructor --


        #region -- Public Methods --

        /// <summary>
        /// Duplicate actors are ignored, so one actor counts once however often it calls PlayBGM.
        /// </summary>
        public void AddRefActor(Object actor)
        {
            if(refActors.Contains(actor) == false)
                refActors.Add(actor);
        }

        /// <summary>
        /// Returns true only when the actor was registered and was the last one, which tells
        /// StopBGM to drop the track. An unknown actor returns false and changes nothing.
        /// </summary>
        public bool RemoveRefActor(Object actor)
        {
            if(refActors.Contains(actor) == false)
                return false;

            refActors.Remove(actor);

            if(refActors.Count > 0)
                return false;

            return true;
        }

        #endregion //-- Public Methods --
    }

    #endregion //-- Classes --


    #region -- Private Variables --

    private Dictionary<string, BGM_Info> playingBGM = new Dictionary<string, BGM_Info>();

    #endregion //-- Private Variables --


    #region -- Command function --

    public void StopAll()
    {
        // 음악 정지
        AudioController.StopMusic();

        // 초기화
        playingBGM.Clear();
    }

    public void PlayBGM(Object actor, string audio_id, int priority)
    {
        if(audio_id == string.Empty)
            return;

        // 재생중인지 확인
        if(playingBGM.ContainsKey(audio_id) == false)
        {
            // 재생중인게 있는지 확인
            AudioObject curAudio = AudioController.GetCurrentMusic();
            if(curAudio != null)
            {
                // Equal priority does not replace the current track. With priority 3 playing, a
                // new priority-3 track is only registered, while a priority-4 track starts
                // playing.
                if(playingBGM.ContainsKey(curAudio.audioID))
                {
                    int priorityCur = playingBGM[curAudio.audioID].priority;
                    if(priorityCur < priority)
                    {
                        // 음악 플레이
                        AudioController.PlayMusic(audio_id);
                    }
                }
                else
                {
                    // 음악 플레이
                    AudioController.PlayMusic(audio_id);
                }
            }
            else
                // 음악 플레이
                AudioController.PlayMusic(audio_id);
            
            // 액터 추가
            BGM_Info bgm_info = new BGM_Info(actor, priority);
            // The track is registered even when it did not start, so StopBGM can fall back to it
            // later.
            playingBGM.Add(audio_id, bgm_info);
        }
        else
        {
            playingBGM[audio_id].AddRefActor(actor);
        }
    }

    public void StopBGM(Object actor, string audio_id)
    {
        if(audio_id == string.Empty)
            return;

        // 재생중인지 확인
        if(playingBGM.ContainsKey(audio_id) && playingBGM[audio_id].RemoveRefActor(actor))
        {
            // 초기화
            playingBGM.Remove(audio_id);

            // 상위 BGM 확인
            AudioObject curAudio = AudioController.GetCurrentMusic();
            // The fallback runs only when nothing is playing or the released track is the one
            // playing. Ties keep the first entry in dictionary order, and with nothing left
            // registered the id passed to PlayMusic is empty.
            if(curAudio == null || curAudio.audioID == audio_id)
            {
                string highest_priority_music_id = string.Empty;
                int highest_priority = -1;
                foreach(KeyValuePair<string, BGM_Info> kv in playingBGM)
                {
                    if(kv.Value.priority > highest_priority)
                    {
                         highest_priority = kv.Value.priority;
                         highest_priority_music_id = kv.Key;
                    }
                }
                    
                // 음악 플레이
                AudioController.PlayMusic(highest_priority_music_id);
            }
        }
    }

    #endregion //-- Command function --
}
