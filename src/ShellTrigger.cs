/*
 * Handles a shell that can be cleaned once. CleanShell swaps the polluted mesh for the clean one,
 * spawns the optional particle and sound, and starts a countdown of GlowDelay seconds. When the
 * countdown ends, Update shows the glow mesh. Reset restores the polluted look and clears the
 * state.
 */
using UnityEngine;

public class ShellTrigger : MonoBehaviour
{
	public GameObject pfbCleanShellParticleFx;

	public GameObject pfbPollutedRenderMeshObject;
	public GameObject pfbCleanRenderMeshObject;
	public GameObject pfbGlowRenderMeshObject;

	public GameObject pfbCleanShellSound;

	bool bCleaned;
	/// <summary>
	/// A value of zero or less never shows the glow, because Update only counts down while the
	/// timer is above zero.
	/// </summary>
	public float GlowDelay = 1.0f;
	bool bGlowActive;
	float GlowTimer;

	void Start()
	{
		bCleaned = false;
		bGlowActive = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if (bGlowActive)
		{
			if (GlowTimer > 0.0f)
			{
				GlowTimer -= Time.deltaTime;
				if (GlowTimer <= 0.0f)
				{
					pfbGlowRenderMeshObject.SetActive(true);
					bGlowActive = false;
					GlowTimer = 0.0f;
				}
			}
		}
	}

	public bool WasCleaned()
	{
		return bCleaned;
	}

	public void Reset()
	{
		pfbPollutedRenderMeshObject.SetActive(true);
		pfbCleanRenderMeshObject.SetActive(false);
		pfbGlowRenderMeshObject.SetActive(false);

		bCleaned = false;
		// Clearing the flag cancels a pending glow; GlowTimer is rewritten by the next CleanShell.
		bGlowActive = false;
	}

	public void CleanShell()
	{
		// Further calls do nothing until Reset.
		if (!bCleaned)
		{
			pfbPollutedRenderMeshObject.SetActive(false);
			pfbCleanRenderMeshObject.SetActive(true);

			bGlowActive = true;
			GlowTimer = GlowDelay;
			bCleaned = true;

			Vector3 pos = transform.position;
			// Both effect prefabs are optional and skipped when unassigned.
			if (pfbCleanShellParticleFx != null)
			{
				GameObject ParticleObject;
				ParticleObject = Instantiate(pfbCleanShellParticleFx, pos, transform.rotation) as GameObject;
				ParticleObject.transform.localScale = new Vector3(2, 2, 2);
			}

			if (pfbCleanShellSound != null)
			{
				Instantiate(pfbCleanShellSound, pos, transform.rotation);
			}
		}
	}
}
