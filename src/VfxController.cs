/*
 * Base for effects whose Play runs the subclass visual, then its sound.
 */
using UnityEngine;

public abstract class VfxController : MonoBehaviour
{
	[SerializeField]
	private AudioSourceController audioSourceController = null;

	protected abstract void PlayVfx();

	public virtual void Play()
	{
		PlayVfx();

		audioSourceController.Play();
	}
}
