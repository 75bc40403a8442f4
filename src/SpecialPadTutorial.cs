/*
 * Each time the component is enabled, every UITweener on the listed objects is reset and replayed,
 * and then the second and third objects are forced back to a near-zero scale. ClosePanel hands
 * control back through the assigned closeAction callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpecialPadTutorial : MonoBehaviour {

    public List<GameObject> amoebaTweenObjects;
    public Action closeAction;
	void Start () {
        // amoebaTweenObjects must hold at least three entries, or indexing 1 and 2 throws.
        amoebaTweenObjects[1].transform.localScale = new Vector3(0.001f, 0.001f, 1);
        amoebaTweenObjects[2].transform.localScale = new Vector3(0.001f, 0.001f, 1);
	}
	
    
    
    
    void OnEnable() {
        AmoebaPlayEnd();
    }

    private void AmoebaPlayEnd() {
        foreach (GameObject currGameObject in amoebaTweenObjects) {
            UITweener[] components = currGameObject.GetComponents<UITweener>();
            foreach (UITweener component in components) {
                component.Reset();
                component.Play(true);
            }
        }

        //두번애니 플레이하다가 중이 그게 고정시켜줘야함.
        amoebaTweenObjects[1].transform.localScale = new Vector3(0.001f, 0.001f, 1);
        amoebaTweenObjects[2].transform.localScale = new Vector3(0.001f, 0.001f, 1);
    }

    private void ClosePanel() {
        closeAction();
    }

}
