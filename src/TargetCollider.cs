/*
 * A spawned target lives 2.5 seconds. Start picks a type at random: 0 adds 100 points, 1 adds 2
 * seconds and 2 unlocks a hand on the Gun. It puts the matching material in the mesh's first slot.
 * Being shot calls Die, which gives the reward; timing out calls Destroy, which gives none. Both
 * play "Die" and remove the target object one second later.
 */
using UnityEngine;

public class TargetCollider : MonoBehaviour
{
    public GameObject target;
    public GameObject mesh;
    public Material targetScoreMat;
    public Material targetTimeMat;
    public Material targetHandMat;

    private Animator anim;
    private int targetType;
    private Material[] materials;
    private Material[] oldMaterials;
    private GeneralManager generalManager;
    private Gun gun;
    private float timeToDie;
    private float currentTimeToDie;
    private bool dying;

    // Start is called before the first frame update
    void Start()
    {
        anim = target.GetComponent<Animator>();
        materials = new Material[3];
        materials[0] = targetScoreMat;
        materials[1] = targetTimeMat;
        materials[2] = targetHandMat;
        targetType = 0;
        generalManager = GameObject.FindWithTag("GeneralManager").GetComponent<GeneralManager>();
        // Gun must be found before CambiarType, which reads its hand count.
        gun = GameObject.FindWithTag("Gun").GetComponent<Gun>();
        CambiarType();

        timeToDie = 2.5f;
        currentTimeToDie = 0f;
        dying = false;
    }

    // Update is called once per frame
    void Update()
    {
        currentTimeToDie += Time.deltaTime;
        // Timing out goes through Destroy, so no reward is given.
        if(currentTimeToDie >= timeToDie) {
            Destroy();
        }
    }

    public void GetHit() {
        Die();
    }

    void Die() {
        // dying stops the Die trigger, the delayed destroy and the reward from running twice, for
        // example when a dying target is hit, or a hit and the timeout happen together.
        if(!dying) {
            dying = true;
            anim.SetTrigger("Die");
            Destroy(target,1.0f);
            switch(targetType) {
                case 0:
                    generalManager.modifyScore(100);
                    break;
                case 1:
                    generalManager.modifycountdownTime(2f);
                    break;
                case 2:
                    gun.SiguienteEstado();
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Same steps as Die without the reward. The shared dying flag lets only the first of the two
    /// take effect.
    /// </summary>
    void Destroy() {
        if(!dying) {
            dying = true;
            anim.SetTrigger("Die");
            Destroy(target,1.0f);
        }
    }
    void CambiarType(){
        // Below 0.85 is a score target (85%), 0.85 up to 0.95 a time target (10%), and 0.95 or
        // more a hand target (5%). If the gun already has four hands, that top 5% becomes time
        // targets.
        float a = Random.Range(0f,1f);
        targetType = 0;
        if(a >= 0.85f) {
            targetType = 1;
        } 
        if (a >= 0.95f && gun.GetManoEstado() < 4){
            targetType = 2;
        }
        // Copies the renderer's materials, replaces slot 0 and assigns the array back. Changing an
        // element of the returned array alone would not change the renderer.
        oldMaterials = mesh.GetComponent<Renderer>().materials;
        oldMaterials[0] = materials[targetType];
        mesh.GetComponent<Renderer>().materials = oldMaterials;
    }
}
