/*
 * Once the object is enabled, polls its particle system every half second. When no particle
 * remains, children included, it deactivates or destroys the object and ends the loop.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour 
{

  public bool OnlyDeactivate;

  void OnEnable()
  {
    StartCoroutine("CheckIfAlive");
  }

IEnumerator CheckIfAlive ()
{
  while(true) {
    yield return new WaitForSeconds(0.5f);
    if(!this.GetComponent<ParticleSystem>().IsAlive(true))
    { 
      if(OnlyDeactivate)
      {
          this.gameObject.SetActive(false);
      }
      else
        GameObject.Destroy(this.gameObject);
      break;
    }
  }
}

}
