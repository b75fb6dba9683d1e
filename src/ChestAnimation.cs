/*
 * Plays a chest's sprite frames once, one every 0.1 s, then holds the last frame.
 */
using UnityEngine;

public class ChestAnimation : MonoBehaviour
{
    public Sprite[] sprites;
    SpriteRenderer spriteRenderer;
    float time;
    int counter=0;

    void Start(){
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        time += Time.deltaTime;

        if(time > 0.1f){
            spriteRenderer.sprite = sprites[counter++];
            if(sprites.Length == counter){
                // Pinning counter to the last index keeps the final frame showing.
                counter = sprites.Length - 1;
            }
            time = 0f;
        }
    }
}
