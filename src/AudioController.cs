/*
 * Plays one-shot sound effects by name through one AudioSource, staying silent while the saved
 * local setting turns sound off. A name is looked up first among the inspector clips indexed in
 * Awake, then in Resources, and each lookup result is cached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Phát hiệu ứng âm thanh khi người chơi bật âm thanh (Database dLocal.dLocalModel.isOffSound).
/// Âm thanh theo tên lấy từ danh sách clips, nếu không có thì từ Resources "Sounds/&lt;tên&gt;".
/// </summary>
public class AudioController : MonoBehaviour
{
    public enum SoundType
    {
        JOIN_ROOM,
        DEAL_CARD,
        DICING
    }

    public static AudioController Instance { get; private set; }

    public AudioSource audioSource;
    public List<AudioClip> clips = new List<AudioClip>();

    private readonly Dictionary<string, AudioClip> dictClips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        Instance = this;
        if (audioSource == null)
        {
            // Adds a source when none is assigned, so PlayAudio always has one to play through.
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        foreach (AudioClip clip in clips)
        {
            if (clip != null)
            {
                // A later clip with the same name replaces an earlier one.
                dictClips[clip.name] = clip;
            }
        }
    }

    public void PlayAudio(SoundType type)
    {
        // For example, SoundType.DEAL_CARD looks up "deal_card".
        PlayAudio(type.ToString().ToLower());
    }

    public void PlayAudio(string name)
    {
        AudioClip clip;
        if (!dictClips.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + name);
            // A name not found is cached as null too, so Resources is searched only once and that
            // name then stays silent.
            dictClips[name] = clip;
        }
        PlayAudio(clip);
    }

    public void PlayAudio(AudioClip clip)
    {
        if (clip == null || IsOffSound())
        {
            return;
        }
        audioSource.PlayOneShot(clip);
    }

    private bool IsOffSound()
    {
        Database database = Database.Instance;
        // A missing database or missing local data counts as sound on.
        return database != null && database.dLocal != null && database.dLocal.dLocalModel.isOffSound;
    }
}
