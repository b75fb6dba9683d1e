/*
 * Drives the player: Update reads keys for jump and dash and moves the puzzle box, FixedUpdate
 * sets velocity and sprite frames, and LateUpdate trails the camera. Trigger contacts are routed
 * by tag to damage, coin pickup, chest healing, dash blocking, the rising-box puzzle and level
 * exits, and coroutines undo the timed effects. Health and coins are static, so they carry from
 * one level scene into the next, while every other field restarts with the scene. Game over fades
 * a UI image, slows time and reloads the current scene, whose Start then restores health and
 * coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CharacterControl : MonoBehaviour
{
    GameObject gameCamera;

    bool isJump = true;
    bool isDash = true;
    bool isDoorOpen = true;

    public Sprite[] idleAnim;
    public Sprite[] runAnim;
    public Sprite[] jumpAnim;

    SpriteRenderer spriteRenderer;

    /// <summary>
    /// Static, so the value survives SceneManager.LoadScene; only Start resets it, and only after a
    /// death.
    /// </summary>
    static int health = 100;
    static int coin = 0;
    int idleAnimCounter = 0;
    int runAnimCounter = 0;
    Rigidbody2D rb;
    Vector3 cameraLastPos;
    Vector3 cameraOffset;
    float horizontal;

    float idleAnimTime = 0f;
    float runAnimTime = 0f;

    float backToMainMenu = 0f;

    public Text txtHealth;
    public Text txtCoin;
    public Text txtWarning;

    public Image gameOverBG;
    float gameOverBGCounter = 0f;

    int takenDamage;

    RaycastHit2D ray;
    GameObject door;
    float lastCoorY;
    bool isBoxTrigger = false;
    bool getFirstPos = false;
    Vector3 boxFirstPos;
    Collider2D box;

    bool collectCoin = false;

    void Start(){

        // Resets only after a death (health 0 or below), so a level entered alive keeps the
        // carried health and coins.
        if(health <= 0)
        {
            health = 100;
            coin = 0;
        }

        // Undoes the 0.4 slow-down that the game-over branch leaves in place when it reloads the
        // scene.
        Time.timeScale = 1f;

        // "whichLevel" stores the highest build index entered, and the menu unlocks that many
        // level buttons.
        if(SceneManager.GetActiveScene().buildIndex > PlayerPrefs.GetInt("whichLevel"))
        {
            PlayerPrefs.SetInt("whichLevel",SceneManager.GetActiveScene().buildIndex);
        }

        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        gameCamera = GameObject.FindGameObjectWithTag("MainCamera");
        // The offset is captured once, so the camera keeps this framing relative to the player for
        // the whole scene.
        cameraOffset = gameCamera.transform.position - transform.position;
        
        txtHealth.text = "Health: " + health; 
        txtCoin.text = "Coin: " + coin;
    }


    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W)){
            // OnCollisionEnter2D sets isJump again on any contact, so it allows one jump per
            // landing.
            if(isJump){
                rb.AddForce(new Vector2(0,700));
                isJump = false;
            }
        }

        if(Input.GetKeyDown(KeyCode.LeftShift)){
            // isDash is cleared both during the dash cooldown and inside "cantDash" areas.
            if(isDash)
                StartCoroutine(dash());
        }

        // The box keeps moving each frame from its first touch until it reaches lastCoorY.
        if(isBoxTrigger)
        {
            changeBoxPos(box);
        }
    }

    void FixedUpdate() {
        movement();
        animations();

        //* GameOver Part
        if(health<=0){
            // Runs every fixed step while dead; the slowed time scale also slows the countdown
            // below, since deltaTime is scaled.
            Time.timeScale = 0.4f;
            txtHealth.enabled = false;
            txtCoin.enabled = false;

            // Alpha rises by 0.03 per step, so the background is fully opaque after 34 steps.
            gameOverBGCounter += 0.03f;
            gameOverBG.color = new Color(0,0,0,gameOverBGCounter);
            
            backToMainMenu += Time.deltaTime;

            // Reloads the active scene about one scaled second after death; Start then sees health
            // at or below 0 and resets it.
            if(backToMainMenu > 1f){
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }

    }

    void LateUpdate() {
        cameraMovement();
    }

    void OnCollisionEnter2D(Collision2D collision) {
        // Any collision, including walls and ceilings, re-arms the jump.
        isJump = true;
    }

    void OnTriggerEnter2D(Collider2D collider){
        // Bullets cost 3 health and are removed on contact; Enemy and DeathZone cost 100, Saw 25
        // and Mace 15.
        if(collider.gameObject.tag == "Bullet"){
            health -= 3;
            txtHealth.text = "Health: " + health;
            StartCoroutine(characterDamage());
            Destroy(collider.gameObject);
        }

        //!Death: 
        if(collider.gameObject.tag == "Enemy"){
            health -= 100;
            txtHealth.text = "Health: " + health;
            StartCoroutine(characterDamage());
        }

        if(collider.gameObject.tag == "Saw"){
            health -= 25;
            txtHealth.text = "Health: " + health;
            StartCoroutine(characterDamage());
        }

        //! Chest:
        if(collider.gameObject.tag == "Chest"){
            // Spends 3 coins; the chest's trigger is turned off so it cannot fire again, its
            // opening frames play, and it is destroyed after 1 s.
            if(coin >= 3){
                coin -= 3;
                txtCoin.text = "Coin: " + coin;

                // Refills to exactly 100: at health 40 takenDamage is 60.
                takenDamage = 100 - health;
                health += takenDamage;
                txtHealth.text = "Health: " + health;

                collider.GetComponent<BoxCollider2D>().enabled = false;
                collider.GetComponent<ChestAnimation>().enabled = true;
                Destroy(collider.gameObject,1f);
            }
            else if(coin <= 2){
                txtWarning.text = "Need 3 Coins.";
            }
        }

        if(collider.gameObject.tag == "Mace"){
            health -= 15;
            txtHealth.text = "Health: " + health;

            StartCoroutine(characterDamage());
        }
        

        //! Box Puzzle:
        if(collider.gameObject.tag == "Box"){
            // getFirstPos stops a second touch from restarting the lift until boxTimer has put the
            // box back.
            if(!(getFirstPos)){
                // The target height is 9 units above where the box was first touched.
                lastCoorY = collider.transform.position.y + 9;
                box = collider;
                boxFirstPos = collider.transform.position;
                getFirstPos = true;
                isBoxTrigger = true;
            }
        }
        else if(collider.gameObject.tag == "disappear"){
            // Platforms tagged "disappear" vanish 0.5 s after contact and return 1 s later.
            StartCoroutine(disappearBox(collider));
        }

        if(collider.gameObject.tag == "cantDash"){
            isDash = false;
        }
        
        //! Get Coin:
        if(collider.gameObject.tag == "Coin"){
            coin++;
            txtCoin.text = "Coin: " + coin;

            // Any coin picked up in this scene unlocks the FinishLevel exit; the flag starts false
            // again with each scene load.
            collectCoin = true;

            collider.GetComponent<BoxCollider2D>().enabled = false;
            Destroy(collider.gameObject);
        }

        if(collider.gameObject.tag == "DeathZone"){
            health -= 100;
        }

        //! Pass Level
        if(collider.gameObject.tag == "FinishLevel"){
            if(collectCoin){
                // Loads the next build index, so levels must sit consecutively in the build order.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }
            else if(!(collectCoin)){
                txtWarning.text = "Collect Coin, Please :)";
            }
        }
        else if(collider.gameObject.tag == "FinishGame"){
            SceneManager.LoadScene("Finish Game Scene");
        }

    }

    void OnTriggerExit2D(Collider2D collision) {
        // Dash comes back 0.5 s after leaving the blocking area.
        if(collision.gameObject.tag == "cantDash"){
            StartCoroutine(backDash());
        }

        // Clears the warnings shown by the exit and chest triggers.
        if(collision.gameObject.tag == "FinishLevel"){
            txtWarning.text = "";
        }

        if(collision.gameObject.tag == "Chest"){
            txtWarning.text = "";
        }
    }

    void cameraMovement()
    {
        cameraLastPos = cameraOffset + transform.position;
        // Moves 8% of the remaining gap each frame, so the camera eases after the player instead
        // of snapping to it.
        gameCamera.transform.position = Vector3.Lerp(gameCamera.transform.position,cameraLastPos,.08f);
    }

    void movement(){
        horizontal = Input.GetAxisRaw("Horizontal");

        // GetAxisRaw gives -1, 0 or 1 for keys, so horizontal speed is 10 units/s or zero, while
        // the vertical velocity from gravity and jumps is kept.
        rb.velocity = new Vector2(horizontal * 10,rb.velocity.y);
    }

    void animations(){
        //! IDLE
        if(isJump){
            if(horizontal == 0){
                idleAnimTime += Time.deltaTime;

                // With a 0.02 s fixed step the timer reaches 0.06 on the third step, so idle
                // frames change every third step.
                if(idleAnimTime > 0.05f){
                    spriteRenderer.sprite = idleAnim[idleAnimCounter++];
                    if(idleAnimCounter == idleAnim.Length){
                        idleAnimCounter = 0;
                    }
                    idleAnimTime = 0f;
                }
            }
            else if(horizontal > 0){
                characterAnim();
                // Flipping the x scale mirrors the sprite to face the direction of movement.
                transform.localScale = new Vector3(1,1,1);
            }
            else if(horizontal < 0){
                characterAnim();
                transform.localScale = new Vector3(-1,1,1);
            }
        }
        else{
            if(horizontal > 0)
                transform.localScale = new Vector3(1,1,1);
            else if(horizontal < 0)
                transform.localScale = new Vector3(-1,1,1); 

            // jumpAnim needs two frames: index 0 while rising, index 1 while falling or at rest.
            if(rb.velocity.y > 0){
                spriteRenderer.sprite = jumpAnim[0];
            }else{
                spriteRenderer.sprite = jumpAnim[1];
            }
        }
    }
    void characterAnim()
    {
        runAnimTime += Time.deltaTime;
        // Any fixed step of 0.02 s exceeds 0.01, so run frames then advance on every call.
        if(runAnimTime > 0.01f){
            spriteRenderer.sprite = runAnim[runAnimCounter++];
            if(runAnimCounter == runAnim.Length){
                runAnimCounter=0;
            }
            runAnimTime = 0f;
        }
    }

    void changeBoxPos(Collider2D box)
    {
        // The box rises straight up at 10 units/s.
        box.transform.position += Vector3.up * Time.deltaTime * 10f;

        // Rising at 10 units/s toward a target 9 units up, the box stops after about 0.9 s.
        if(box.transform.position.y >= lastCoorY){
            isBoxTrigger = false;
        }

        // Update only calls this while isBoxTrigger is true, so the reset timer starts once per
        // lift.
        if(!(isBoxTrigger)){
            StartCoroutine(boxTimer(box));
        }
    }

    IEnumerator boxTimer(Collider2D box){
        yield return new WaitForSeconds(.5f);
        // Returns the box to its first position; clearing getFirstPos lets the next touch start a
        // new lift.
        box.transform.position = boxFirstPos;
        getFirstPos = false;
    }

    //! Damage
    IEnumerator characterDamage()
    {
        spriteRenderer.color = Color.red;
        yield return new WaitForSeconds(.2f);
        spriteRenderer.color = Color.white;
    } 
    
    //! Dash
    IEnumerator dash()
    {
        // Teleports 5 units in the held direction; with no key held, only the cooldown runs.
        if(horizontal > 0){
            transform.position += new Vector3(5,0,0);
        }
        else if(horizontal < 0){
            transform.position += new Vector3(-5,0,0);
        }

        isDash = false;

        // Another dash is possible only after this 1.1 s cooldown.
        yield return new WaitForSeconds(1.1f);

        isDash = true;
    }
    IEnumerator backDash()
    {
        yield return new WaitForSeconds(.5f);

        isDash = true;
    }
    IEnumerator disappearBox(Collider2D collider)
    {
        // The touched platform stays for this delay before it vanishes.
        yield return new WaitForSeconds(.5f);

        collider.GetComponent<SpriteRenderer>().enabled = false;
        collider.GetComponent<BoxCollider2D>().enabled = false;
        
        yield return new WaitForSeconds(1f);
        collider.GetComponent<SpriteRenderer>().enabled = true;
        collider.GetComponent<BoxCollider2D>().enabled = true;
    }
}
