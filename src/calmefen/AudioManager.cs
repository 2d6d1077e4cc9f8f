/*
 * Plays music and sound effects through a pool of child GameObjects under the one AudioManager
 * instance; each child's name doubles as the key of the clip it plays, so later lookups search the
 * children by name. Clips are kept in _mapAudioInfo, which is filled from the serialized list at
 * Start or loaded on demand by PlayAudio. Static calls fetch the instance from GameEntry, take an
 * idle child, and set its clip, loop, volume and AudioInfoDelegate. Update then watches each busy
 * child, fires its end callback, and marks it idle once it stops or loses its bind target.
 * Clearing everything is deferred through a dirty flag so it never runs inside a child loop.
 */
namespace calmefen
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    using calmefen.Base;
    using Log = TorreDor.Log;

    public class AudioManager : MonoBehaviour
    {
        #region DEFINE
        public enum CallBackEvent
        {
            PlayEnd = 0,
        }

        [System.Serializable]
        public class AudioInfo
        {
            public AudioClip audio;
        }

        [System.Serializable]
        public class AudioInfoEditor
        {
            public string key = string.Empty;
            public AudioInfo value;
            public AudioInfoEditor(string key, AudioInfo value)
            {
                this.key = key;
                this.value = value;
            }
        }

        /// <summary>
        /// Per-source settings attached to a pooled child; PlayAudio reuses an existing one on that
        /// child instead of adding a second one.
        /// </summary>
        [System.Serializable]
        public class AudioInfoDelegate : MonoBehaviour
        {
            /// <summary>
            /// When true, Update also drops the clip from _mapAudioInfo once playback ends, so the
            /// next PlayAudio of that name loads it again.
            /// </summary>
            public bool isDestroyWhenEndOfPlay;
            /// <summary>
            /// Mirrors BindTarget != null at play time, so Update can tell an unbound source from
            /// one whose target was destroyed.
            /// </summary>
            public bool isBindTarget;
            public GameObject BindTarget;
            public EventDelegateS CallfuncPlayEnd = null;
        }
        #endregion

        /// <summary>
        /// Looping playback counts as music and non-looping as a sound effect; a false switch makes
        /// PlayAudio return null for that kind.
        /// </summary>
        public bool OpenSoundEffect = true;
        public bool OpenMusic = true;
        /// <summary>
        /// Used in place of the volume argument when that argument is outside the open range (0,
        /// 1).
        /// </summary>
        [Range(0f, 1f)]
        public float SoundEffectVolume = 1f;
        [Range(0f, 1f)]
        public float MusicVolume = 1f;

        [HideInInspector]
        public Dictionary<string, AudioInfo> _mapAudioInfo = new Dictionary<string, AudioInfo>();
        [HideInInspector]
        public List<AudioInfoEditor> _listAudioClips = new List<AudioInfoEditor>();
        /// <summary>
        /// Set while a method walks the children; CheckRemoveAllAudios returns early while it is
        /// true.
        /// </summary>
        private bool _isForeachChildren;
        private bool _isDirtyRemoveAllAudios;

        /// <summary>
        /// Reserved name for an idle pooled child; AddAudioClip refuses it as a key so no clip can
        /// match an idle source.
        /// </summary>
        private string _sUnuseAudioSourceName = "<unuse>";
        /// <summary>
        /// Level count passed to FileHelper.GetLastFileNameLevel when a path is turned into a key.
        /// </summary>
        private int _iKeyPathLevel = 2;


        void Start()
        {
            UpdateMapData();
        }

        void Reset()
        {

        }

        void OnDestroy()
        {
            GameEntry.RemoveIntance<AudioManager>();
        }

        /// <summary>
        /// Each frame, checks every busy child: a source counts as finished when it stops playing,
        /// or when it was bound and its target is gone or inactive in the hierarchy. Idle children
        /// (no clip or the reserved name) are skipped.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var isDestroy = false;
                var audio = transform.GetChild(i).GetComponent<AudioSource>();
                // A child that has no AudioSource would throw here; GetValidAudioSourceTarget adds
                // the component to such children when it reaches them.
                if (audio.clip == null) continue;
                if (audio.name == _sUnuseAudioSourceName) continue;
                var info = GetAudioInfo(audio.name);
                var delegateInfo = audio.GetComponent<AudioInfoDelegate>();
                if (info == null || audio == null)
                {
                    Log.Error("missing Audio Component target=" + transform.GetChild(i));
                    continue;
                }
                if (delegateInfo)
                {
                    if (delegateInfo.isBindTarget)
                    {
                        if (delegateInfo.BindTarget == null || (delegateInfo.BindTarget && !delegateInfo.BindTarget.activeInHierarchy))
                        {
                            isDestroy = true;
                        }
                    }
                }
                if (audio.clip != null && !audio.isPlaying)
                {
                    isDestroy = true;
                }
                if (isDestroy)
                {
                    // The callback runs before the reset, while the source still carries its clip
                    // and name.
                    if (delegateInfo && delegateInfo.CallfuncPlayEnd != null)
                    {
                        delegateInfo.CallfuncPlayEnd.Execute();
                    }
                    // The name is read first because ResetAudioSource renames the child to the
                    // idle name.
                    var audioName = audio.name;
                    ResetAudioSource(audio);
                    if (delegateInfo && delegateInfo.isDestroyWhenEndOfPlay)
                    {
                        this.removeAudioClip(audioName);
                    }
                }
            }
            // Handles a pending RemoveAllAudios only after the loop, so children are not destroyed
            // mid-walk.
            CheckRemoveAllAudios();
        }

        /// List数据转字典
        public static void UpdateMapData()
        {
            var self = GameEntry.GetComponentInstance<AudioManager>();
            // The map is rebuilt only when the counts differ. List entries with a null clip are
            // skipped, so the counts can stay unequal and the rebuild then repeats on every call.
            // A repeated key in the list makes Dictionary.Add throw.
            if (self._mapAudioInfo.Count != self._listAudioClips.Count)
            {
                self._mapAudioInfo.Clear();
                for (int i = 0; i < self._listAudioClips.Count; ++i)
                {
                    if (self._listAudioClips[i].value.audio != null)
                    {
                        self._mapAudioInfo.Add(self._listAudioClips[i].key, self._listAudioClips[i].value);
                    }
                }
            }
        }

        /// 播放音效
        /// audioName 文件名
        /// isLoop是否循环
        /// volume 1 > volume > 0, volume <= 0 || volume >= 1 就使用音乐或音效的默认音量
        public static AudioSource PlayAudio(string audioName, bool isLoop = false, float volume = 1.0f, bool isAutoDestroyWhenEndOfPlay = false)
        {
            return PlayAudio(audioName, isLoop, volume, isAutoDestroyWhenEndOfPlay, null);
        }

        public static AudioSource PlayAudioByTarget(string audioName, bool isLoop = false, float volume = 1.0f, GameObject BindTarget = null)
        {
            return PlayAudio(audioName, isLoop, volume, false, BindTarget);
        }

        /// <summary>
        /// Volume example: 0.5 is used as is, while the default 1.0 or a value of 0 falls back to
        /// MusicVolume when looping and to SoundEffectVolume otherwise. A name without the path
        /// separator is used as its own key; a path is cut down by GetAudioKey.
        /// </summary>
        static AudioSource PlayAudio(string audioName, bool isLoop = false, float volume = 1.0f, bool isAutoDestroyWhenEndOfPlay = false, GameObject BindTarget = null)
        {
            var self = GameEntry.GetComponentInstance<AudioManager>();
            AudioSource source = null;
            // Returns null, not an AudioSource, when the matching switch is off.
            if (!self.OpenMusic && isLoop || (!self.OpenSoundEffect && !isLoop)) return source;
            var temp = volume;
            string key = string.Empty;
            if (volume <= 0 || volume >= 1)
            {
                temp = isLoop ? self.MusicVolume : self.SoundEffectVolume;
            }
            if (audioName.Contains(FileDefine.PATH_FLAG_SPLIT))
            {
                key = GetAudioKey(audioName);
            }
            else
            {
                key = audioName;
            }

            // On a miss the clip is loaded and registered through AddAudioClip, and the key that
            // it stores (GetAudioKey's, with a "(n)" suffix where that is taken) is the one used.
            if (!GameEntry.GetComponentInstance<AudioManager>()._mapAudioInfo.ContainsKey(key))
            {
                AudioClip audioClip = ResourcesEx.LoadResourcesOrLocal(audioName, typeof(AudioClip)) as AudioClip;
                if (audioClip == null)
                {
                    Log.Error("can't create AudioClip, please check path is valid, audioName=" + audioName);
                    return source;
                }
                key = GameEntry.GetComponentInstance<AudioManager>().AddAudioClip(audioClip, audioName);
            }
            if (string.IsNullOrEmpty(key))
            {
                return source;
            }

            var target = GetValidAudioSourceTarget();
            var audio = target.GetComponent<AudioSource>();
            source = audio;
            audio.clip = GetAudioclip(key);
            // Component.name renames the whole GameObject; this is what lets GetAudioSource,
            // PauseAudio and Update find the source by key.
            audio.name = key;
            audio.loop = isLoop;
            audio.volume = temp;
            var delegateInfo = target.GetComponent<AudioInfoDelegate>();
            if (delegateInfo == null)
            {
                delegateInfo = target.AddComponent<AudioInfoDelegate>();
            }
            delegateInfo.isDestroyWhenEndOfPlay = isAutoDestroyWhenEndOfPlay;
            delegateInfo.CallfuncPlayEnd = null;
            delegateInfo.BindTarget = BindTarget;
            delegateInfo.isBindTarget = BindTarget != null;
            // Stop before Play restarts the clip from the beginning.
            audio.Stop();
            audio.Play();
            return source;
        }

        /// 获取音频
        public static AudioClip GetAudioclip(string audioName)
        {
            var info = GetAudioInfo(audioName);
            if (info == null)
            {
                return null;
            }
            return info.audio;
        }

        /// 获取一个播放Audio
        public static AudioSource GetAudioSource(string audioName)
        {
            return GetAudioSource(audioName, null);
        }

        /// 获取一个播放Audio
        public static AudioSource GetAudioSource(string audioName, GameObject bindTarget)
        {
            AudioSource audioSource = null;
            AudioManager am = GameEntry.GetComponentInstance<AudioManager>();
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;
            for (int i = 0; i < am.transform.childCount; i++)
            {
                AudioSource source = am.transform.GetChild(i).GetComponent<AudioSource>();
                if (source.name == audioName)
                {
                    var isValidTarget = true;
                    if (bindTarget)
                    {
                        var info = source.GetComponent<AudioInfoDelegate>();
                        if (info == null || info.BindTarget == null || info.BindTarget != bindTarget)
                        {
                            isValidTarget = false;
                        }
                    }
                    if (isValidTarget)
                    {
                        audioSource = source;
                        break;
                    }
                }
            }
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
            if (audioSource == null)
            {
                Log.Error("GetAudioSource error: not find audio source by audioName=" + audioName + " bindTarget=" + bindTarget);
            }
            return audioSource;
        }

        /// 获取正在播放的Audio
        public static AudioSource GetPlayingAudio(string audioName)
        {
            var info = GetAudioSource(audioName);
            if (info && info.isPlaying) return info;
            return null;
        }

        /// 设置回调
        public static void AddCallBack(CallBackEvent callbackEvent, string audioName, MonoBehaviour target, string funcName, params object[] paramaters)
        {
            var source = GetAudioSource(audioName);
            if (source == null)
            {
                Log.Error("AddCallBack error: not find audio source by audioName=" + audioName);
                return;
            }
            var info = source.GetComponent<AudioInfoDelegate>();
            if (info == null)
            {
                Log.Error("AddCallBack error: missing AudioInfoDelegate by audioName=" + audioName);
                return;
            }
            if (callbackEvent == CallBackEvent.PlayEnd)
            {
                if (info.CallfuncPlayEnd == null)
                {
                    info.CallfuncPlayEnd = new EventDelegateS();
                }
                info.CallfuncPlayEnd.Set(target, funcName);
                if (paramaters.Length > 0)
                {
                    info.CallfuncPlayEnd.SetParammater(paramaters);
                }
            }
            else
            {
                Log.Error("AddCallBack error: unsupport type");
            }
        }

        /// 移除某一个音效
        public static void RemoveAudioSource(string audioName)
        {
            var source = GetAudioSource(audioName);
            if (source == null)
            {
                Log.Error("removeAudioclip error: not find AudioSource by audioName=" + audioName);
                return;
            }
            GameObject.Destroy(source.gameObject);
            if (!GameEntry.GetComponentInstance<AudioManager>()._mapAudioInfo.ContainsKey(audioName))
            {
                Log.Error("removeAudioclip error: not find AudioClip by audioName=" + audioName);
                return;
            }
            GameEntry.GetComponentInstance<AudioManager>().removeAudioClip(audioName);
        }

        /// 移除所有未在播放的音效
        public static void RemoveUnuseAudios()
        {
            var am = GameEntry.GetComponentInstance<AudioManager>();
            var listRemoveAudios = new List<string>();
            // Keys are only collected here and removed after the loop, because changing a
            // Dictionary while enumerating it throws InvalidOperationException.
            foreach (var key in am._mapAudioInfo.Keys)
            {
                var info = am._mapAudioInfo[key];
                var isRemove = true;
                GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;
                for (int i = 0; i < am.transform.childCount; i++)
                {
                    var source = am.transform.GetChild(i).GetComponent<AudioSource>();
                    // A clip is kept only while some child is actively playing it; paused sources
                    // do not count.
                    if (info.audio == source.clip && source.isPlaying)
                    {
                        isRemove = false;
                        break;
                    }
                }
                GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
                if (isRemove)
                {
                    listRemoveAudios.Add(key);
                }
            }
            for (int i = 0; i < listRemoveAudios.Count; i++)
            {
                Log.Info("RemoveUnuseAudios: remove unuse audioName=" + listRemoveAudios[i]);
                am.removeAudioClip(listRemoveAudios[i]);
            }
        }

        /// <summary>
        /// Only raises a flag; the children are destroyed and the map is cleared on the next Update
        /// that finds no child loop in progress.
        /// </summary>
        static public void RemoveAllAudios()
        {
            GameEntry.GetComponentInstance<AudioManager>()._isDirtyRemoveAllAudios = true;
        }

        /// 暂停一个
        /// pauseAll 暂停名字相同的所有的音效
        public static void PauseAudio(string audioName, bool pauseAll = true)
        {
            var am = GameEntry.GetComponentInstance<AudioManager>();
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;
            for (int i = 0; i < am.transform.childCount; i++)
            {
                var source = am.transform.GetChild(i).GetComponent<AudioSource>();
                if (source.name == audioName)
                {
                    source.Pause();
                    ResetAudioSource(source);
                    if (!pauseAll)
                    {
                        break;
                    }
                }
            }
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
        }

        /// 暂停绑定某个GameObject的音效
        public static void PauseAudioByTarget(string audioName, GameObject bindTarget)
        {
            var source = GetAudioSource(audioName, bindTarget);
            if (source)
            {
                source.Pause();
                ResetAudioSource(source);
            }
        }

        /// 暂停所有
        public static void PauseAllAudio()
        {
            var am = GameEntry.GetComponentInstance<AudioManager>();
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;
            for (int i = 0; i < am.transform.childCount; i++)
            {
                var audio = am.transform.GetChild(i).GetComponent<AudioSource>();
                audio.Pause();
                audio.name = am._sUnuseAudioSourceName;
            }
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
        }

        /// 添加音效
        public string AddAudioClip(AudioClip clip, string audioName)
        {
            var instance = new AudioInfo();
            var key = this.GetAudioName(audioName);
            if (key == _sUnuseAudioSourceName)
            {
                Log.Error("AddAudioClip error: valid audioName=" + key); 
                return string.Empty;
            }
            instance.audio = clip;
            AddAudioClip(key, instance);
            return key;
        }

        #region private

        /// <summary>
        /// Removes everything up to and including the last "Resources/". Example:
        /// "Assets/Resources/boom" gives index 7, and Substring(17, 4) returns "boom".
        /// </summary>
        static string GetAudioKey(string audioName)
        {
            var key = string.Empty;
            key = FileHelper.GetLastFileNameLevel(audioName, FileDefine.PATH_FLAG_SPLIT, false, GameEntry.GetComponentInstance<AudioManager>()._iKeyPathLevel);
            var needCutPath = "Resources/";
            var index = key.LastIndexOf(needCutPath);
            if (index != -1)
            {
                key = key.Substring(index + needCutPath.Length, key.Length - index - needCutPath.Length);
            }
            return key;
        }

        /// <summary>
        /// Dictionary.Add throws on an existing key, so callers make the key unique first, as
        /// AddAudioClip does through GetAudioName.
        /// </summary>
        void AddAudioClip(string key, AudioInfo value)
        {
            this._mapAudioInfo.Add(key, value);
        }

        void removeAudioClip(string key)
        {
            this._mapAudioInfo.Remove(key);
        }

        public void clearAudioClips()
        {
            this._mapAudioInfo.Clear();
        }

        string GetAudioName(string audioName)
        {
            var key = GetAudioKey(audioName);
            return GetAudioNameBySingle(key);
        }

        /// <summary>
        /// Logs an error and returns null when the key is missing; Update relies on that null to
        /// skip sources it cannot resolve.
        /// </summary>
        static AudioInfo GetAudioInfo(string audioName)
        {
            AudioInfo info = null;
            if (!GameEntry.GetComponentInstance<AudioManager>()._mapAudioInfo.ContainsKey(audioName))
            {
                Log.Error("GetAudioInfo error: not find AudioInfo by audioName=" + audioName);
                return info;
            }
            info = GameEntry.GetComponentInstance<AudioManager>()._mapAudioInfo[audioName];
            return info;
        }

        static void CheckRemoveAllAudios()
        {
            var self = GameEntry.GetComponentInstance<AudioManager>();
            if (!self._isDirtyRemoveAllAudios)
            {
                return;
            }
            if (GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren)
            {
                return;
            }
            var am = GameEntry.GetComponentInstance<AudioManager>();
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;
            // Every child is queued for destruction before the clip map is cleared and the flag is
            // reset.
            for (int i = am.transform.childCount - 1; i >= 0; i--)
            {
                var source = am.transform.GetChild(i).GetComponent<AudioSource>();
                GameObject.Destroy(source.gameObject);
            }
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
            am.clearAudioClips();
            am._isDirtyRemoveAllAudios = false;
        }

        /// <summary>
        /// Appends or raises a "(n)" suffix until the name is free. Example: with "boom" taken, the
        /// result is "boom(1)"; if that is taken too, the text between the parentheses is parsed by
        /// ExtensionString.ToInt, 1 + 1 gives 2, the base is cut at the last "(" and "boom(2)" is
        /// tried.
        /// </summary>
        string GetAudioNameBySingle(string audioName)
        {
            var tempName = audioName;
            if (_mapAudioInfo.ContainsKey(audioName))
            {
                var tempおおNameきな = string.Empty;
                var index = 1;
                var leftIndex = audioName.LastIndexOf("(");
                var rightIndex = audioName.LastIndexOf(")");
                if (leftIndex != -1 && rightIndex != -1)
                {
                    index = (int)ExtensionString.ToInt(audioName.Substring(leftIndex + 1, rightIndex - leftIndex - 1)) + 1;
                    tempおおNameきな = audioName.Substring(0, audioName.Length - (audioName.Length - leftIndex));
                }
                else
                {
                    tempおおNameきな = audioName;
                }
                tempおおNameきな += "(";
                tempおおNameきな += index;
                tempおおNameきな += ")";

                return GetAudioNameBySingle(tempおおNameきな);
            }
            return tempName;
        }

        /// <summary>
        /// Reuses the first child that has no AudioSource (one is added to it), no clip, or is not
        /// playing; paused children qualify because they are not playing. When every child is busy,
        /// a new child with an AudioSource is created under the manager.
        /// </summary>
        static GameObject GetValidAudioSourceTarget()
        {
            GameObject result = null;
            AudioManager am = GameEntry.GetComponentInstance<AudioManager>();
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = true;

            for (int i = 0; i < am.transform.childCount; i++)
            {
                var childTransform = am.transform.GetChild(i);
                var source = childTransform.GetComponent<AudioSource>();
                if (source == null)
                {
                    source = childTransform.gameObject.AddComponent<AudioSource>();
                    result = childTransform.gameObject;
                    break;
                }
                if (source.clip == null || !source.isPlaying)
                {
                    result = childTransform.gameObject;
                    break;
                }
            }
            GameEntry.GetComponentInstance<AudioManager>()._isForeachChildren = false;
            if (result == null)
            {
                var childTarget = new GameObject();
                UnityHelper.ChangeParent(childTarget, am.gameObject);
                childTarget.AddComponent<AudioSource>();
                result = childTarget;
            }
            return result;
        }

        /// <summary>
        /// Marks a source idle: the reserved name keeps it out of name lookups, and the null clip
        /// makes Update skip it and GetValidAudioSourceTarget pick it.
        /// </summary>
        static void ResetAudioSource(AudioSource audioSource)
        {
            audioSource.name = GameEntry.GetComponentInstance<AudioManager>()._sUnuseAudioSourceName;
            audioSource.clip = null;
        }
        #endregion
    }
}
