/*
 * Controls the movement sound. Playing resets the volume to full and restarts only when asked to
 * or when stopped. Each fade lowers the volume by fadeStep and stops the sound at zero, so a
 * fadeStep of 0.25 takes four calls.
 */
using UnityEngine;

public class SoundMaker : MonoBehaviour
{
    public AudioSource moveSound;
    public float fadeStep;

    public void PlayMoveSound(bool restart)
    {
        moveSound.volume = 1f;

        if (restart || !moveSound.isPlaying)
            moveSound.Play();
    }

    public void FadeOutSound()
    {
        moveSound.volume = Mathf.Clamp(moveSound.volume - fadeStep, 0, 1);

        if (moveSound.volume <= 0)
            moveSound.Stop();
    }
}
