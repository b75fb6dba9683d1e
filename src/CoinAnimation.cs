/*
 * Loops a coin's sprite frames, moving on one frame each time more than 0.05 s has built up since
 * the last change.
 */
using UnityEngine;

public class CoinAnimation : MonoBehaviour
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

        if(time > 0.05f){
            spriteRenderer.sprite = sprites[counter++];
            if(sprites.Length == counter){
                counter = 0;
            }
            time = 0f;
        }
    }
}
