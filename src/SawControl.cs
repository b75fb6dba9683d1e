/*
 * Moves a saw back and forth along its child waypoints at 10 units/s while spinning it, with a
 * separate spin amount for each direction. Waypoints are detached at start and visited in
 * ping-pong order.
 */
using UnityEngine;

public class SawControl : MonoBehaviour
{
    bool isOneTime = true;
    bool reverseMove = true;

    public int rotateSpeed = 5;
    public int reverseRotateSpeed = 5;

    GameObject[] wayNodes;
    Vector3 direction;
    int nodeIndex = 0;

    void Start()
    {
        wayNodes = new GameObject[transform.childCount];

        for (int i = 0; i < wayNodes.Length; i++)
        {
            // Child 0 changes after each reparenting, so this walks every child in order.
            wayNodes[i] = transform.GetChild(0).gameObject;
            wayNodes[i].transform.SetParent(transform.parent);
        }
    }
    void FixedUpdate()
    {
        // Degrees per fixed step; which value applies follows the current direction of travel.
        if(reverseMove)
            transform.Rotate(0,0,rotateSpeed);
        else if(!(reverseMove))
            transform.Rotate(0,0,reverseRotateSpeed);

        sawMovement();
    }

   void sawMovement(){
        if(isOneTime){
            direction = (wayNodes[nodeIndex].transform.position - transform.position).normalized;
            isOneTime = false;
        }

        float distance = Vector3.Distance(transform.position,wayNodes[nodeIndex].transform.position);
        transform.position += direction * Time.deltaTime * 10;

        // One step of 0.2 units at a 0.02 s step stays inside the 0.5 arrival radius.
        if(distance < .5f){
            isOneTime = true;
            
            if(nodeIndex == wayNodes.Length - 1) {reverseMove = false;}
            else if(nodeIndex == 0) {reverseMove = true;}

            if(reverseMove){
                nodeIndex++;
            }else{
                nodeIndex--;
            }

        }
    }
}
