/*
 * Runs a per-frame state machine whose states are delegates to Init, Idle, Active and Dead, and
 * Update calls the current one each frame. ChangeState only records the target and raises the exit
 * flag. The running handler makes the switch on its next call, and the new handler clears the
 * entering flag on the call after that. IsIdle and IsActive expose the current state to other
 * scripts.
 */
using UnityEngine;

public class FSMTemplate : MonoBehaviour
{
    /// <summary>
    /// Each state is a parameterless method, and IsIdle and IsActive compare states by delegate
    /// equality.
    /// </summary>
    private delegate void State();
    private State stateInit;
    private State stateIdle;
    private State stateActive;
    private State stateDead;
    private State currentState;
    private State previousState;
    private State nextState;
    private bool bEnteringState;
    private bool bExitingState;
    public bool IsIdle
    {
        get
        {
            if (currentState == stateIdle)
            {
                return true;
            }
            return false;
        }
    }
    public bool IsActive
    {
        get
        {
            if (currentState == stateActive)
            {
                return true;
            }
            return false;
        }
    }
    void Awake()
    {
        stateInit = new State(Init);
        stateIdle = new State(Idle);
        stateActive = new State(Active);
        stateDead = new State(Dead);

        // All three slots start at Init with the entering flag set, so Init's first call counts as
        // its entry.
        currentState = previousState = nextState = stateInit;
        bEnteringState = true;
        bExitingState = false;
    }
    void Start()
    {
        // Trace: this raises the exit flag. The first Update's Init call switches to Init again
        // with entering set, and the second call clears it.
        ChangeState(stateInit);
    }
    void Update()
    {
        currentState();
    }
    private void ChangeState(State newState)
    {
        previousState = currentState;
        nextState = newState;
        bEnteringState = false;
        bExitingState = true;
    }

    void Init()
    {
        if (bEnteringState)
        {
            bEnteringState = false;
        }
        else if (bExitingState)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }
    void Idle()
    {
        if (bEnteringState)
        {
            bEnteringState = false;
        }
        else if (bExitingState)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }
    void Active()
    {
        if (bEnteringState)
        {
            bEnteringState = false;
        }
        else if (bExitingState)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }
    void Dead()
    {
        if (bEnteringState)
        {
            bEnteringState = false;
        }
        else if (bExitingState)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }
}
