/*
 * Fires on touches that begin on the right half of the touch panel while the round runs, limited
 * by fireRate. Each shot plays a sound and casts a ray forward from the camera. A hit on a
 * TargetCollider calls its GetHit; anything else costs 10 points through GeneralManager. Up to
 * four hand objects are kept: manoEstado is how many are unlocked, and manoActual cycles through
 * them so each shot animates the next hand. SiguienteEstado unlocks a hand and doubles fireRate,
 * and ReiniciarMano goes back to one hand.
 */
using UnityEngine;

public class Gun : MonoBehaviour {
    public Camera fpsCam;
    public float fireRate;

    public GameObject manoDerechaGO1;
    public GameObject manoDerechaGO2;
    public GameObject manoDerechaGO3;
    public GameObject manoDerechaGO4;

    public GameObject audioManager;

    public GameObject panelTactil;

    private GameObject[] manosGO;
    private ManoDerecha manoDerecha1;
    private ManoDerecha manoDerecha2;
    private ManoDerecha manoDerecha3;
    private ManoDerecha manoDerecha4;
    private ManoDerecha[] manos;
    /// <summary>
    /// Both counters are 1-based; the array index is the value minus one.
    /// </summary>
    private int manoEstado;
    private int manoActual;
    private GeneralManager generalManager;
    
    private float nextTimeToFire;
    private float panelAltura;
    private float panelAnchura;
    private Vector3 firstpoint;
    private Vector3 secondpoint;
    private float xAngle = 0.0f;
    private float yAngle = 0.0f;
    private float xAngTemp = 0.0f;
    private float yAngTemp = 0.0f;
    private float velocidadCamaraX = 1.5f;
    private float velocidadCamaraY = 1.5f;

    void Start() {
        manosGO = new GameObject[4];
        manosGO[0] = manoDerechaGO1;
        manosGO[1] = manoDerechaGO2;
        manosGO[2] = manoDerechaGO3;
        manosGO[3] = manoDerechaGO4;

        manoDerecha1 = manoDerechaGO1.GetComponent<ManoDerecha>();
        manoDerecha2 = manoDerechaGO2.GetComponent<ManoDerecha>();
        manoDerecha3 = manoDerechaGO3.GetComponent<ManoDerecha>();
        manoDerecha4 = manoDerechaGO4.GetComponent<ManoDerecha>();

        manos = new ManoDerecha[4];
        manos[0] = manoDerecha1;
        manos[1] = manoDerecha2;
        manos[2] = manoDerecha3;
        manos[3] = manoDerecha4;

        manoEstado = 1;
        manoActual = 1;
        manos[manoEstado-1].AnimarEntrada();

        generalManager = GameObject.FindWithTag("GeneralManager").GetComponent<GeneralManager>();

        panelAltura = panelTactil.GetComponent<RectTransform>().rect.height;
        panelAnchura = panelTactil.GetComponent<RectTransform>().rect.width;
    }

    void Update() 
    {
        if (!generalManager.getCountownOver())
        {
            if (Input.touchCount > 0)
            {
                foreach(Touch t in Input.touches){
                   // Only the right half shoots; Player uses touches on the left half to turn the
                   // camera.
                   if (t.position.x >= panelAnchura/2){
                        // Only a touch that has just begun can shoot, so holding a finger down
                        // does not fire again. With fireRate 2 the shots are at least 0.5 s apart.
                        if (t.phase == TouchPhase.Began && Time.time >= nextTimeToFire)
                        {
                            nextTimeToFire = Time.time + 1f / fireRate;
                            Shoot();
                        }
                   }
                }
            }
        }
    }

    void Shoot() {
        audioManager.GetComponent<AudioManager>().PlayShot();

        RaycastHit hit;

        // A ray that hits nothing and a hit on an object without a TargetCollider both cost 10
        // points.
        if (Physics.Raycast(fpsCam.transform.position, fpsCam.transform.forward, out hit)) 
        {
            TargetCollider target = hit.transform.GetComponent<TargetCollider>();

            if (target != null){
                target.GetHit();
            } else {
                generalManager.modifyScore(-10);
            }
        } else {
            generalManager.modifyScore(-10);
        }
        manos[manoActual-1].AnimarDisparo();
        SiguienteMano();
    }

    /// <summary>
    /// At four hands it stays at four with no change. Otherwise it shows the new hand and doubles
    /// the rate, for example 1, 2, 4, then 8 shots per second. It also pushes the next allowed shot
    /// one new interval ahead.
    /// </summary>
    public void SiguienteEstado() {
        manoEstado++;
        if(manoEstado > 4) {
            manoEstado = 4;
        } else {
            manos[manoEstado-1].AnimarEntrada();
            manos[manoEstado-1].getManoMesh().GetComponent<SkinnedMeshRenderer>().enabled = true;
            fireRate *= 2;
            nextTimeToFire = Time.time + 1f / fireRate;
        }
    }
    public int GetManoEstado() {
        return manoEstado;
    }

    /// <summary>
    /// Cycles from 1 up to manoEstado; with three hands the order is 1, 2, 3, 1.
    /// </summary>
    private void SiguienteMano() {
        manoActual++;
        if(manoActual > manoEstado) {
            manoActual = 1;
        }
    }

    /// <summary>
    /// fireRate goes back to 1 whatever the inspector set. The meshes at indexes 1 to 3 (hands 2 to
    /// 4) are hidden, and hand 1 stays visible.
    /// </summary>
    public void ReiniciarMano(){
        manoEstado = 1;
        fireRate = 1;
        nextTimeToFire = 0;
        manoActual = 1;
        manos[1].getManoMesh().GetComponent<SkinnedMeshRenderer>().enabled = false;
        manos[2].getManoMesh().GetComponent<SkinnedMeshRenderer>().enabled = false;
        manos[3].getManoMesh().GetComponent<SkinnedMeshRenderer>().enabled = false;
    }
}
