/*
 * Plays one clip, chosen at random, on an AudioSource with PlayOneShot, so overlapping calls can
 * layer sounds.
 */
using UnityEngine;

namespace BrateRex.Audio
{
    /// <summary>
    /// Играет один случайный клип через PlayOneShot.
    /// </summary>
    public class SfxBurstPlayer : MonoBehaviour
    {
        [Tooltip("Источник звука. Если пусто — берётся с этого объекта.")]
        [SerializeField] private AudioSource _audioSource;

        [Tooltip("Клипы, из которых выбирается случайный.")]
        [SerializeField] private AudioClip[] _clips;

        /// <summary>Проигрывает случайный клип; ничего, если нет клипов или источника.</summary>
        public void Play()
        {
            if (_audioSource == null)
            {
                // The found source is kept in the field, so later calls skip the lookup.
                _audioSource = GetComponent<AudioSource>();
            }

            if (_audioSource == null || _clips == null || _clips.Length == 0)
            {
                return;
            }

            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length - 1; a null entry is skipped without a sound.
            AudioClip clip = _clips[Random.Range(0, _clips.Length)];
            if (clip != null)
            {
                _audioSource.PlayOneShot(clip);
            }
        }
    }
}
