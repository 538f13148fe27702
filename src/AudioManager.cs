using UnityEngine;

public class AudioManager : MonoBehaviour
{
    AudioSource shot;
    // Start is called before the first frame update
    void Start()
    {
        // The AudioSource must sit on this same GameObject, or PlayShot fails.
        shot     = gameObject.GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void PlayShot()
    {
        shot.Play();
    }
}
