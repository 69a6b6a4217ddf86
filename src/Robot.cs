using UnityEngine;

/// <summary>
/// Takes the cards fed to the card slot: a repair card repairs it, a tower card is held until a
/// lure light is placed, then the robot walks to the light and builds the tower there. After
/// StartDebuffs its integrity and speed wear down on the clock.
/// </summary>
public class Robot : MonoBehaviour
{
    public enum RobotStates { Patrol, DrawingCards, Repairing, GoingToBuild }

    public static Robot Instance { get; private set; }

    public RobotStates currentState = RobotStates.Patrol;
    public bool waitingForLight;
    public GameObject LED;
    public int integrity = 10;
    public int maxIntegrity = 10;
    public float speed = 2f;
    public float maxSpeed = 2f;

    private bool debuffsStarted;
    private TowerCardData towerCard;
    private RepairCardData repairCard;
    private int repairTicksLeft;

    private void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
    }

    void Start() {
        Clock.onTick += Tick;
    }

    public void StartDebuffs() {
        debuffsStarted = true;
    }

    public void AttractToLight(GameObject light) {
        LED = light;
    }

    private void Tick() {
        // Every 10th tick the robot wears down; neither value goes below 0.
        if (debuffsStarted && Clock.TicksElapsed % 10 == 0) {
            integrity = Mathf.Max(integrity - 1, 0);
            speed = Mathf.Max(speed - 0.25f, 0f);
        }

        if (currentState == RobotStates.Repairing) {
            // The repair takes as many ticks as the card costs.
            repairTicksLeft--;
            if (repairTicksLeft <= 0) {
                Repair();
                currentState = RobotStates.DrawingCards;
            }
            return;
        }

        if ((currentState == RobotStates.Patrol || currentState == RobotStates.DrawingCards) && CardSlot.Instance.HasCard()) {
            CardData cardData = CardSlot.Instance.TakeCard();
            if (cardData is RepairCardData) {
                repairCard = (RepairCardData) cardData;
                repairTicksLeft = repairCard.cost;
                currentState = RobotStates.Repairing;
            } else if (cardData is TowerCardData) {
                towerCard = (TowerCardData) cardData;
                waitingForLight = true;
                currentState = RobotStates.DrawingCards;
            }
        }
    }

    /// <summary>
    /// An amount of 0 restores the target to its maximum; no repair goes above it.
    /// </summary>
    private void Repair() {
        if (repairCard.repairTarget == RepairTarget.INTEGRITY) {
            integrity = repairCard.amount == 0 ? maxIntegrity : Mathf.Min(integrity + repairCard.amount, maxIntegrity);
        } else {
            speed = repairCard.amount == 0 ? maxSpeed : Mathf.Min(speed + repairCard.amount, maxSpeed);
        }
    }

    void Update() {
        if (towerCard != null && LED != null && (currentState == RobotStates.Patrol || currentState == RobotStates.DrawingCards)) {
            currentState = RobotStates.GoingToBuild;
            waitingForLight = false;
        }

        // A robot whose integrity is gone cannot walk.
        if (currentState != RobotStates.GoingToBuild || integrity <= 0) {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, LED.transform.position, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, LED.transform.position) < 0.01f) {
            GameObject tower = Instantiate(towerCard.towerPrefab, LED.transform.position, Quaternion.identity);
            tower.GetComponent<Tower>().FillData(towerCard);
            Destroy(LED);
            towerCard = null;
            currentState = RobotStates.Patrol;
        }
    }

    private void OnDestroy() {
        Clock.onTick -= Tick;
    }
}
