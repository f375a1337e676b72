/*
 * Makes a lobby character wander a fixed 20 by 14 rectangle on the XZ plane. Unless locked, it
 * picks a new random target every 5 to 19 seconds, since integer Random.Range leaves out its
 * maximum. Each physics step drives the Rigidbody and Animator toward that target.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class LobbyAI : MonoBehaviour{
  private Vector2 ExplorableAreaPos;
  public bool locked;
  public bool cantRun;
  public Vector3 TraveltoPos;
  public Vector3 WalkDir;
  public void Awake(){
    // The seed combines the date and the current second, so runs on different days or seconds
    // wander differently. It resets Unity's shared random state for every script.
    UnityEngine.Random.seed = DateTime.Today.Year * 1505 + DateTime.Today.DayOfYear * 23451 + DateTime.Now.Second * 1241;
  }
  public IEnumerator Start(){
    ExplorableAreaPos = new Vector2(-46,-27);
    while(true){
      if(!locked) newPos();
      yield return new WaitForSeconds(UnityEngine.Random.Range(5,20));
    }
  }
  public void newPos(){
    // Targets fall within x from -46 to -26 and z from -27 to -13.
    TraveltoPos.x = UnityEngine.Random.Range(ExplorableAreaPos.x,ExplorableAreaPos.x+20);
    TraveltoPos.z = UnityEngine.Random.Range(ExplorableAreaPos.y,ExplorableAreaPos.y+14);
  }
  public void FixedUpdate(){
    // Height is dropped so that only ground distance and direction count.
    Vector3 TransPos = new Vector3(TraveltoPos.x, 0, TraveltoPos.z);
    Vector3 flatPos = new Vector3(this.transform.position.x, 0, this.transform.position.z);
    WalkDir = (TransPos - flatPos).normalized;
    Debug.DrawRay(this.transform.position, WalkDir,Color.red);
    // Beyond 10 units it runs at 300 * deltaTime with Speed 2, nearer it walks at 100 * deltaTime
    // with Speed 1, and within 0.1 it stops. A 0.02 s step gives 6 and 2 units per second, and
    // vertical velocity is left alone.
    if(Vector3.Distance(TransPos,flatPos) > 10 && !cantRun){
      Vector3 velocity = this.rigidbody.velocity;
      velocity.x = WalkDir.x * 300 * Time.deltaTime;
      velocity.z = WalkDir.z * 300 * Time.deltaTime;
      this.rigidbody.velocity = velocity;
      this.transform.rotation = Quaternion.Lerp(this.transform.rotation,Quaternion.LookRotation(WalkDir,Vector3.up), Time.deltaTime * 5);
      ((Animator) this.transform.GetComponent(typeof(Animator) )).SetFloat("Speed",2);
    }else{
      if(Vector3.Distance(TransPos,flatPos) > 0.1f){
        Vector3 velocity = this.rigidbody.velocity;
        velocity.x = WalkDir.x * 100 * Time.deltaTime;
        velocity.z = WalkDir.z * 100 * Time.deltaTime;
        this.rigidbody.velocity = velocity;
        this.transform.rotation = Quaternion.Lerp(this.transform.rotation,Quaternion.LookRotation(WalkDir,Vector3.up), Time.deltaTime * 5);
        ((Animator) this.transform.GetComponent(typeof(Animator) )).SetFloat("Speed",1);
      }else{
        Vector3 velocity = this.rigidbody.velocity;
        velocity.x = 0;
        velocity.z = 0;
        this.rigidbody.velocity = velocity;
        ((Animator) this.transform.GetComponent(typeof(Animator) )).SetFloat("Speed",0);
      }
    }
  }
}
