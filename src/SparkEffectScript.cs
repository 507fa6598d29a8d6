/*
 * Holds a fixed pool of poolMax spark instances under poolObject, each inactive while free.
 * RequestParticke activates the first free one at a position and plays it. The instance's
 * SparkEffectCallback later reports the stop, and OnParticleStopCallback deactivates it for reuse.
 */
using UnityEngine;


public class SparkEffectScript : MonoBehaviour
{
	public GameObject poolObject;
	public GameObject sparkEffectParticle;

	public int poolMax;

	GameObject[] poolObjects;
	ParticleSystem[] poolParticles;



	void Start()
	{
		poolObjects = new GameObject[poolMax];
		poolParticles = new ParticleSystem[poolMax];

		for (int i=0; i<poolMax; i++)
		{
			poolObjects[i] = Instantiate(sparkEffectParticle, poolObject.transform);
			poolParticles[i] = poolObjects[i].GetComponent<ParticleSystem>();
			// The id is the array slot, so the stop callback can find this instance without a
			// search.
			poolObjects[i].GetComponent<SparkEffectCallback>().id = i;
			poolObjects[i].GetComponent<SparkEffectCallback>().sparkEffectScript = this;
			poolObjects[i].SetActive(false);
		}
	}
	
	void Update()
	{
	}


	public void RequestParticke(Vector3 pos)
	{
		int index = -1;
		for (int i=0; i<poolMax; i++)
		{
			if (!poolObjects[i].activeSelf)
			{
				index = i;
				break;
			}
		}

		// When every instance is active, the request is dropped without a spark.
		if (index != -1)
		{
			poolObjects[index].SetActive(true);
			poolObjects[index].transform.position = pos;
			poolParticles[index].Play();
		}
	}


	public void OnParticleStopCallback(int id)
	{
		poolObjects[id].SetActive(false);
	}
}
