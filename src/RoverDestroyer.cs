/*
 * Checks once per second whether the legs child is gone, then destroys this whole object.
 */
using UnityEngine;
using System.Collections;

public class RoverDestroyer : MonoBehaviour {

  private GameObject legs;

  // Use this for initialization
  void Start () {
    legs = transform.Find(Objects.Rover.Legs).gameObject;
    StartCoroutine (DestroyChecker());
  }

  IEnumerator DestroyChecker() {
    while (legs) {
      yield return new WaitForSeconds (1.0f);
    }
    Destroy (gameObject);

    yield return null;
  }
}
