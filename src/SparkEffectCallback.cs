/*
 * Passes this pooled particle's stop message to SparkEffectScript, tagged with its pool index.
 */
using UnityEngine;

public class SparkEffectCallback : MonoBehaviour
{
	public SparkEffectScript sparkEffectScript;

	public int id;



	public void OnParticleSystemStopped()
	{
		sparkEffectScript.OnParticleStopCallback(id);
	}
}
