/*
 * Spawns pellets from a prefab onto random empty board cells while the game runs. Each time the
 * time accumulated from TimeKeeper passes spawnStepFrequency, it counts one step and spawns with a
 * probability read from a curve at the number of steps since the last spawn. Spawning stops during
 * the tutorial, while the pause stack is non-zero, or when maxSpawned pellets are active. The
 * pellets list shrinks through the Pellet eaten and perished events and is cleared at game start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PelletMaker : MonoBehaviour {
    public GameObject prefab;
    /// <summary>
    /// Live pellets that this maker spawned; their count is what gets compared with maxSpawned.
    /// </summary>
    public List<Pellet> pellets;

    public AnimationCurveData chanceOfSpawnPerStep;
    /// <summary>
    /// Steps since the last spawn, used as the x value of the spawn curve, so the spawn chance
    /// follows the curve's shape as the wait grows.
    /// </summary>
    private int stepCountSinceLastSpawn = 0;
    public int maxSpawned = 2;
    private Board board;
    private int spawnStepFrequency = 1;
    private float time = 0;
    /// <summary>
    /// A counter rather than a flag, so each pause request needs a matching removal before spawning
    /// resumes.
    /// </summary>
    private int spawnPauseStack = 0;

    public int pelletsActive {
        get { return pellets.Count; }
    }

    private bool tutorialActive = false;

    public bool isSpawning {
        get { return pelletsActive < maxSpawned && spawnPauseStack == 0 && TimeKeeper.Instance.gameRunning == true; }
    }

    // Use this for initialization
    private void Start() {
        board = Board.Instance;
        
        Pellet.OnEaten += HandleOnEaten;
        Pellet.OnPerished += HandleOnPerished;
        
        TimeKeeper.OnStartGame += HandleOnStartGame;
        Tutorial.OnTutorialStarted += HandleOnTutorialStarted;
        Tutorial.OnTutorialEnded += HandleOnTutorialEnded;
    }

    private void OnDestroy() {
        Pellet.OnEaten -= HandleOnEaten;
        Pellet.OnPerished -= HandleOnPerished;
        
        TimeKeeper.OnStartGame -= HandleOnStartGame;
        Tutorial.OnTutorialStarted -= HandleOnTutorialStarted;
        Tutorial.OnTutorialEnded -= HandleOnTutorialEnded;
    }

    private void HandleOnStartGame() {
        // Only the list is cleared here; the pellet objects themselves are not touched.
        pellets.Clear();
    }

    private void HandleOnTutorialStarted() {
        tutorialActive = true;
    }
    
    private void HandleOnTutorialEnded() {
        tutorialActive = false;
    }

    private void HandleOnPerished(Pellet pellet) {
        // The events are static and fire for every pellet, so the Contains check ignores pellets
        // this maker did not spawn.
        if (pellets.Contains(pellet))
            pellets.Remove(pellet);
    }

    private void HandleOnEaten(Pellet pellet, SnakeController eatenBy) {
        if (pellets.Contains(pellet))
            pellets.Remove(pellet);
    }
    
    // Update is called once per frame
    private void Update() {
        // Keep track of time
        time += TimeKeeper.Instance.deltaTime;

        // Maybe spawn a pellet every now and then
        if (time > spawnStepFrequency && isSpawning && !tutorialActive) {
            // Use up the forbidden time going once more around the Update() that always happens
            // Occasionally the timer is very high before this point
            time = 0; 
            
            // Decide whether to spawn based on the probability curve
            stepCountSinceLastSpawn++;
            // Example: if the curve gives 0.1 at step 3, the third step after a spawn spawns with
            // a 10 percent chance, and a spawn resets the count to 0.
            if (Random.value < chanceOfSpawnPerStep.animationCurve.Evaluate(stepCountSinceLastSpawn) ) {
                SpawnPellet();
                stepCountSinceLastSpawn = 0;
            }
        }
    }

    private void SpawnPellet() {
        if (!isSpawning)
            return;

        GameObject go = Instantiate(prefab) as GameObject;
        if (go == null)
            Debug.LogError("Pellet maker attempt to spawn a pellet but got null. Check prefab linkage");
            
        Pellet pellet = go.GetComponent<Pellet>();
        pellet.transform.parent = transform;
        
        // The pellet is placed on its cell before it is added to this list and to the board.
        pellet.BecomeActive(board.GetRandomEmptyCell());
        pellets.Add(pellet);
        board.AddPellet(pellet);
    }

    private void AddToSpawnPauseStack() {
        spawnPauseStack++;
    }

    private void RemoveFromSpawnPauseStack() {
        spawnPauseStack--;
    }
}
