/*
 * A singleton object pool. Start builds each configured pool as a queue of inactive instances
 * keyed by its tag. Both spawnFromPool overloads take the front object, activate and place it, and
 * push it to the back, so objects are reused in rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletPool : MonoBehaviour
{

	public static BulletPool Instance;
	[SerializeField] public List<Pool> pools;
	public Dictionary<string, Queue<GameObject>> poolDict;

	[System.Serializable]
	public class Pool	
	{
		public string tag;
		public GameObject prefab;
		public int size;
	}

	private void Awake()
	{
		// Instance is set in Awake, but the queues exist only after Start. Spawning before this
		// Start runs finds poolDict still null.
		Instance = this;
	}

	// Start is called before the first frame update
	void Start()
    {
		poolDict = new Dictionary<string, Queue<GameObject>>();

		foreach (Pool pool in pools)
		{
			Queue<GameObject> objPool = new Queue<GameObject>();

			for (int i = 0; i < pool.size; i++)
			{
				GameObject obj = Instantiate(pool.prefab);
				obj.SetActive(false);
				objPool.Enqueue(obj);
			}

			// Dictionary.Add throws ArgumentException if two pools share a tag.
			poolDict.Add(pool.tag, objPool);
		}
	}

	public GameObject spawnFromPool (string tag, Vector2 position, Quaternion rotation)
	{

		// The object goes straight back to the end of the queue. After size more spawns it is
		// handed out again, even if it is still active. An unknown tag throws
		// KeyNotFoundException.
		GameObject obj = poolDict[tag].Dequeue();

		obj.SetActive(true);
		obj.transform.position = position;
		obj.transform.rotation = rotation;

		poolDict[tag].Enqueue(obj);

		return obj;
	}

	public GameObject spawnFromPool(string tag, Vector2 position, float velocity, Quaternion rotation)
	{

		GameObject obj = poolDict[tag].Dequeue();

		obj.SetActive(true);
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		Rigidbody2D rb = obj.GetComponent<Rigidbody2D>();
		// The rotation is set first, so transform.up already points along the requested direction
		// when the speed is applied.
		rb.velocity = rb.transform.up * velocity;


		poolDict[tag].Enqueue(obj);

		return obj;
	}

	// Update is called once per frame
	void Update()
    {
        
    }
}
