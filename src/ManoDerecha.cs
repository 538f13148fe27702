/*
 * Sets the "Disparo" and "Entrada" triggers on a hand's Animator and gives Gun the mesh object
 * whose renderer it shows or hides. anim is only assigned in Start, so triggers need Start to have
 * run.
 */
using UnityEngine;

public class ManoDerecha : MonoBehaviour
{
    public GameObject manoMesh;
    private Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void AnimarDisparo() {
        anim.SetTrigger("Disparo");
    }

    public void AnimarEntrada() {
        anim.SetTrigger("Entrada");
    }

    public GameObject getManoMesh() {
        return manoMesh;
    }
}
