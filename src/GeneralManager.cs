/*
 * Runs one timed round of a target-shooting game. A 2-second ready delay comes first, then a
 * 40-second countdown. During the countdown, targets spawn at random points inside the world-space
 * box around this object's mesh, and the gap between spawns shrinks every frame. Other components
 * change the round through modifyScore and modifycountdownTime, and they poll getCountownOver to
 * stop taking input. When time runs out, the game-over menu and high-score save happen once, and
 * the retry and menu buttons appear after a delay. tryAgain puts every field, the gun, the player
 * and the ad object back into their starting state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GeneralManager : MonoBehaviour
{

    public GameObject targetPrefab;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI scoreText;
    public GameObject readyMenu;
    public GameObject goMenu;
    public GameObject gameOverMenu;

    public GameObject tryAgainButton;
    public GameObject mainMenuButton;
    public GameObject gunGameObject;
    public GameObject playerGameObject;

    public TextMeshProUGUI scoreTextGO;
    public GameObject adGameObject;

    private float countdownTime;
    private bool countdownOver;
    private float countdownReady;

    /// <summary>
    /// Seconds between spawns. Update lowers it by 0.001 every frame, down to a floor of 0.5.
    /// </summary>
    private float spawnTargetTime;
    private float spawnTargetTimePassed;

    /// <summary>
    /// World-space box filled once by calculateBounds in Start; spawnTarget draws each coordinate
    /// at random from it.
    /// </summary>
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;
    private float minZ;
    private float maxZ;

    private int score;

    private bool started;
    /// <summary>
    /// Makes the game-over work run on the first frame countdownOver is seen, not on every frame
    /// after it.
    /// </summary>
    private bool delayOverRealizado;
    
    // Start is called before the first frame update
    void Start()
    {
        countdownReady = 2f;
        spawnTargetTime = 2.75f;
        // Setting the elapsed time equal to the interval lets the first frame after the ready
        // delay go past the interval, so a target spawns at once.
        spawnTargetTimePassed = spawnTargetTime;
        calculateBounds();
        countdownTime = 40f;
        countdownOver = false;
        score = 0;
        timeText.text = countdownTime.ToString("F1");
        scoreText.text = score.ToString();
        started = false;
    }

    // Update is called once per frame
    void Update()
    {
        countdownReady -= Time.deltaTime;
        // Nothing below runs until the ready delay has run out. The started flag makes the
        // ready-to-go menu switch happen only once.
        if(countdownReady < 0) {
            if(!started) {
                changeReadyMenu();
            }
            timeText.text = countdownTime.ToString("F1");
            countdownTime -= Time.deltaTime;
            // Once the count goes below zero, the display is pinned at 0.0 and countdownOver stays
            // true until tryAgain, so no more targets spawn.
            if(countdownTime < 0) {
                timeText.text = 0f.ToString("F1");
                countdownOver = true;
            } 

            spawnTargetTimePassed += Time.deltaTime;
            if(spawnTargetTimePassed > spawnTargetTime && !countdownOver) {
                spawnTargetTimePassed = 0;
                spawnTarget();
            }
            scoreText.text = score.ToString();
            // The cut is per frame, not per second. At 60 fps the interval goes from 2.75 to the
            // 0.5 floor after 2250 frames, about 37.5 seconds.
            spawnTargetTime -= 0.001f;
            if(spawnTargetTime < 0.5f) {
                spawnTargetTime = 0.5f;
            }
        }
        // Sits outside the ready check, so the game-over menus and final score are set again on
        // every frame after the round ends.
        if(countdownOver) {
            scoreTextGO.text = score.ToString();
            goMenu.SetActive(false);
            gameOverMenu.SetActive(true);
            if(!delayOverRealizado) {
                adGameObject.GetComponent<AdScript>().CargarAnuncio();
                comprobarPuntuacion();
                tryAgainButton.SetActive(false);
                mainMenuButton.SetActive(false);
                
                // The buttons were just hidden. delayGameOver, called by name, shows them again
                // after 3.5 seconds.
                Invoke("delayGameOver", 3.5f);
                delayOverRealizado = true;
            }
        }
    }

    void spawnTarget() {
        Instantiate(targetPrefab, new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ)), Quaternion.identity);
    }

    void calculateBounds ()
    {
          // Turns every mesh vertex into world space and keeps the smallest and largest value on
          // each axis. It needs a MeshFilter with at least one vertex on this object.
          Vector3[] vertices = gameObject.GetComponent<MeshFilter> ().mesh.vertices;
          Vector3 temp_vertex_world = transform.TransformPoint(vertices[0]);
          minX = temp_vertex_world.x;
          maxX = temp_vertex_world.x;
          minY = temp_vertex_world.y;
          maxY = temp_vertex_world.y;
          minZ = temp_vertex_world.z;
          maxZ = temp_vertex_world.z;

          for(int i = 1 ; i < vertices.Length ; i++)
          {
            temp_vertex_world = transform.TransformPoint(vertices[i]);
              if(temp_vertex_world.x < minX)
                {
                  minX = temp_vertex_world.x;
                }
              if(temp_vertex_world.x > maxX)
                {
                  maxX = temp_vertex_world.x;
                }
              if(temp_vertex_world.y < minY)
                {
                  minY = temp_vertex_world.y;
                }
              if(temp_vertex_world.y > maxY)
                {
                  maxY = temp_vertex_world.y;
                }
              if(temp_vertex_world.z < minZ)
                {
                  minZ = temp_vertex_world.z;
                }
              if(temp_vertex_world.z > maxZ)
                {
                  maxZ = temp_vertex_world.z;
                }
          }
    }

    /// <summary>
    /// Adds or removes seconds, stopping at zero. A value of exactly 0 ends the round in Update
    /// after its next subtraction takes the count below zero.
    /// </summary>
    public void modifycountdownTime(float modifier){
        countdownTime += modifier;
        if(countdownTime < 0) {
            countdownTime = 0;
        }
    }

    /// <summary>
    /// Score never drops below zero, so a missed shot at 5 points leaves 0, not -5.
    /// </summary>
    public void modifyScore(int addScore){
        score += addScore;
        if(score < 0) {
            score = 0;
        }
    }

    public bool getCountownOver() {
        return countdownOver;
    }

    private void changeReadyMenu() {
        readyMenu.SetActive(false);
        goMenu.SetActive(true);
        started = true;
    }

    /// <summary>
    /// Must set the same starting values as Start. Clearing delayOverRealizado lets the next
    /// game-over run its one-time work again. The spawn bounds are kept from Start.
    /// </summary>
    public void tryAgain() {
        countdownReady = 2f;
        spawnTargetTime = 2.75f;
        spawnTargetTimePassed = spawnTargetTime;
        countdownTime = 40f;
        countdownOver = false;
        score = 0;
        timeText.text = countdownTime.ToString("F1");
        scoreText.text = score.ToString();
        started = false;
        gunGameObject.GetComponent<Gun>().ReiniciarMano();
        playerGameObject.GetComponent<Player>().ReiniciarPlayer();
        readyMenu.SetActive(true);
        goMenu.SetActive(false);
        gameOverMenu.SetActive(false);
        delayOverRealizado = false;
        adGameObject.GetComponent<AdScript>().QuitarAnuncio();
    }

    private void delayGameOver() {
        tryAgainButton.SetActive(true);
        mainMenuButton.SetActive(true);
    }

    /// <summary>
    /// Writes the score under the PlayerPrefs key "highscore" only when it beats the stored value,
    /// which counts as 0 if none is stored. MainMenu reads the same key.
    /// </summary>
    private void comprobarPuntuacion() {
        if(score > PlayerPrefs.GetInt("highscore",0)) {
            PlayerPrefs.SetInt("highscore", score);
        }
    }
}
