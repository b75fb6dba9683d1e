/*
 * Patrols an enemy back and forth along its child waypoints and shoots while it can see the
 * player. Each fixed step a raycast toward the player chooses between chasing with the front
 * sprite and firing, or patrolling with the back sprite. Spawned bullets keep a reference to this
 * enemy and read their aim from getWay.
 */
using UnityEngine;

public class EnemyControl : MonoBehaviour
{
    GameObject[] wayNodes;
    Vector3 direction;
    int nodeIndex = 0;
    bool isOneTime = true;
    bool reverseMove = true;
    int speed = 5;

    GameObject character;
    RaycastHit2D ray;

    public LayerMask layerMask;

    public Sprite front;
    public Sprite back;
    SpriteRenderer spriteRenderer;


    public GameObject bullet;
    float fireRate;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        wayNodes = new GameObject[transform.childCount];
        character = GameObject.FindGameObjectWithTag("Player");

        for (int i = 0; i < wayNodes.Length; i++)
        {
            // Reparenting removes child 0, so index 0 always reaches the next remaining child;
            // detached nodes stay put while the enemy moves.
            wayNodes[i] = transform.GetChild(0).gameObject;
            wayNodes[i].transform.SetParent(transform.parent);
        }
    }
    void FixedUpdate()
    {
        seeChar();

        // Only a first hit tagged Player counts as a sighting; anything in layerMask in between
        // blocks it.
        if(ray.collider != null && ray.collider.tag == "Player"){
            speed = 8;
            spriteRenderer.sprite = front;
            fire();
        }else{
            speed = 4;
            spriteRenderer.sprite = back;
        }

        enemyMovement();
    }

    void fire(){
        fireRate += Time.deltaTime;

        // The threshold is drawn again each step, so shots come at irregular gaps between 0.2 and
        // 1 s.
        if(fireRate > Random.Range(.2f,1f)){
            Instantiate(bullet,transform.position, Quaternion.identity).GetComponent<BulletControl>().enemy = this;
            fireRate = 0f;
        }
    }
    void seeChar()
    {
        Vector3 wayForFire = (character.transform.position - transform.position);
        ray = Physics2D.Raycast(transform.position, wayForFire , 1000f, layerMask);

        Debug.DrawLine(transform.position,ray.point,Color.black);
    }

    void enemyMovement()
    {
        if(isOneTime){
            // The direction is fixed per leg and recomputed only after reaching a node.
            direction = (wayNodes[nodeIndex].transform.position - transform.position).normalized;
            isOneTime = false;
        }

        float distance = Vector3.Distance(transform.position,wayNodes[nodeIndex].transform.position);
        transform.position += direction * Time.deltaTime * speed;

        // At speed 8 and a 0.02 s step the enemy moves 0.16 per step, which stays under the 0.5
        // arrival radius.
        if(distance < .5f){
            isOneTime = true;
            
            // Reaching either end flips the direction, so the nodes are visited in ping-pong
            // order.
            if(nodeIndex == wayNodes.Length - 1) {reverseMove = false;}
            else if(nodeIndex == 0) {reverseMove = true;}

            if(reverseMove){
                nodeIndex++;
            }else{
                nodeIndex--;
            }

        }
    }
    public Vector2 getWay(){
        return (character.transform.position - transform.position).normalized;
    }
}
