/*
 * Turns the camera by a touch dragged on the left half of the touch panel while the round runs.
 * Each drag is measured from where the touch began and added to the angles saved at that moment,
 * so each new drag carries on from the last view. ReiniciarPlayer returns the camera to its
 * starting view.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    public Camera fpsCam;
    public GameObject panelTactil;
    public float speedH;
    public float speedV;

    /// <summary>
    /// Only read, never changed here, so ReiniciarPlayer sets the camera to zero rotation.
    /// </summary>
    private float yaw = 0.0f;
    private float pitch = 0.0f;

    private GeneralManager generalManager;
    private float panelAltura;
    private float panelAnchura;
    private Vector3 firstpoint;
    private Vector3 secondpoint;
    private float xAngle = 0.0f;
    private float yAngle = 0.0f;
    private float xAngTemp = 0.0f;
    private float yAngTemp = 0.0f;
    private float anguloVertical;

    /* Ajustes bloqueo */
    private float velocidadCamaraX = 1.5f;
    private float velocidadCamaraY = 1.5f;
    private float limiteCamara = 20f;

    // Start is called before the first frame update
    void Start() {
        generalManager = GameObject.FindWithTag("GeneralManager").GetComponent<GeneralManager>();
        panelAltura = panelTactil.GetComponent<RectTransform>().rect.height;
        panelAnchura = panelTactil.GetComponent<RectTransform>().rect.width;
    }

    // Update is called once per frame
    void Update() {
        if (!generalManager.getCountownOver()){
            if (Input.touchCount > 0) {
                foreach(Touch t in Input.touches){
                   if (t.position.x < panelAnchura/2){
                        if (t.phase == TouchPhase.Began){
                            //save began touch 2d point
                            firstpoint = t.position;
                            xAngTemp = xAngle;
                            yAngTemp = yAngle;
                        }
                        if (t.phase == TouchPhase.Moved){
                            //calculate the new camera angle
                            secondpoint = t.position;
                            // A drag across the full screen width turns 180 degrees before the
                            // speed factor. For example, 540 px on a 1080 px wide screen gives 90,
                            // times 1.5 makes 135 degrees of yaw. The vertical term is subtracted,
                            // so dragging upward makes the camera look up.
                            xAngle = xAngTemp + (secondpoint.x - firstpoint.x)*180.0f/Screen.width;
                            yAngle = yAngTemp - (secondpoint.y-firstpoint.y)*90.0f/Screen.height;

                            // The angles are written outright, with no limit on pitch here.
                            fpsCam.transform.eulerAngles = new Vector3(yAngle*velocidadCamaraY,xAngle*velocidadCamaraX,0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points the camera back to zero pitch and yaw, and zeroes the angles that the next drag turns from.
    /// </summary>
    public void ReiniciarPlayer() {
        xAngle = 0.0f;
        yAngle = 0.0f;
        fpsCam.transform.eulerAngles = new Vector3(pitch,yaw,0f);
    }

    /// <summary>
    /// Shifts the local pitch by 270 and wraps it into 0 to 360, so the allowed range is
    /// limiteCamara to 180 minus limiteCamara. A pitch of 80 gives 170, which is capped at 160 and
    /// mapped back to 70, so pitch is held within plus or minus 70 degrees.
    /// </summary>
    private void LimitarRotacion() {
        anguloVertical = fpsCam.transform.localEulerAngles.x - 270;
        if (anguloVertical < 0) {
            anguloVertical = anguloVertical + 360f;
        }
        if (anguloVertical > 180 - limiteCamara) {
            anguloVertical = 180 - limiteCamara;
            anguloVertical = anguloVertical + 270f;
            if (anguloVertical > 360) {
                anguloVertical = anguloVertical - 360;
            }
            fpsCam.transform.localEulerAngles = new Vector3(anguloVertical, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }
        else if (anguloVertical < limiteCamara) {
            anguloVertical = limiteCamara;
            anguloVertical = anguloVertical + 270f;
            if (anguloVertical > 360) {
                anguloVertical = anguloVertical - 360;
            }
            fpsCam.transform.localEulerAngles = new Vector3(anguloVertical, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }
    }
}
