/*
 * Moves a bullet with one forward impulse each time it is enabled, and queues it on the KillList
 * for destruction either after timeToLive or when it hits something. Each enable starts a Tweener
 * wait whose finish queues the object, and plays a shot sound. A trigger hit stops that wait,
 * zeroes the velocity and queues the object. Hits do nothing until objectFiredFrom is set.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    public float speed;
    public float timeToLive;
    public GameObject objectFiredFrom;

    private Rigidbody _rigidBody;
    private Transform _transform;

    private Job _waitTimer;
    private PlayerAvatar _firedBy;

	private AudioManager _audioManager = null;

    void Awake()
    {
        _rigidBody = GetComponent<Rigidbody>();
        _transform = transform;
        _waitTimer = null;
		_audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    void OnEnable()
    {
        _waitTimer = Tweener.Wait(_transform, timeToLive);
        _waitTimer.HasFinished += () => { GameObject.FindGameObjectWithTag("KillList")
                                            .GetComponent<KillList>().listToKill.Add(gameObject); };
        _waitTimer.Execute();
        _rigidBody.AddForce(_transform.forward * speed, ForceMode.Impulse);

		_audioManager.PlayClip(_audioManager.playerShootClips, transform.position, 0.9f);
    }

    void OnTriggerEnter(Collider other)
    {
        if (objectFiredFrom == null)
        {
            return;
        }

        int otherLayer = other.gameObject.layer;

        // Hits on layers 9, 10 and 11 and on the shooter itself are ignored; anything else ends
        // the bullet with a miss sound.
        if (otherLayer != 9
             && otherLayer != 10
             && otherLayer != 11
             && objectFiredFrom != other.gameObject)
        {
			_audioManager.PlayClip(_audioManager.attackMissClips, transform.position, 0.3f);
            _Recycle();
        }
    }

    private void _Recycle()
    {
        if (_waitTimer != null)
        {
            _waitTimer.Stop();
        }

        _rigidBody.velocity = new Vector3(0, 0, 0);
        GameObject.FindGameObjectWithTag("KillList").GetComponent<KillList>().listToKill.Add(gameObject);
    }
}
