/*
 * Loops water sprite frames from FixedUpdate; with a 0.02 s fixed step the timer passes 0.05 on
 * the third step, so each frame shows for three steps.
 */
using UnityEngine;

public class waterMovement : MonoBehaviour
{
    public Sprite[] waterAnim;
    int waterAnimCounter = 0;
    float waterAnimTime = 0f;


    SpriteRenderer spriteRenderer;
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void FixedUpdate()
    {
        Movement();
    }
    void Movement()
    {
        waterAnimTime += Time.deltaTime;

        if(waterAnimTime > 0.05f){
            spriteRenderer.sprite = waterAnim[waterAnimCounter++];
            if(waterAnimCounter == waterAnim.Length){
                waterAnimCounter = 0;
            }
            waterAnimTime = 0f;
        }
    }
}
