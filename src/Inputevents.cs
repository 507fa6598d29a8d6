/*
 * Each frame, turns the current pointer's button state into a phase on SandingMainMesh and copies
 * the pointer position into sandingCursor. ClearInputs stops this and leaves the phase at Waiting.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Passes the pointer's press, moves and release to SandingMainMesh.
/// </summary>
public class Inputevents : MonoBehaviour
{
    SandingMainMesh smm;
    bool isActive;

    void Awake()
    {
        smm = GetComponent<SandingMainMesh>();
        isActive = true;
    }

    void Update()
    {
        Pointer pointer = Pointer.current;
        if (!isActive) return;

        // A new press is Started for one frame, then Performed while held. Release gives Canceled
        // once; the phase then stays Canceled until the next press.
        if (pointer.press.wasPressedThisFrame)
        {
            smm.sandingPhase = InputActionPhase.Started;
        }
        else if (pointer.press.isPressed)
        {
            smm.sandingPhase = InputActionPhase.Performed;
        }
        else if (smm.sandingPhase == InputActionPhase.Started || smm.sandingPhase == InputActionPhase.Performed)
        {
            // 離した（押してすぐ離した場合も）
            smm.sandingPhase = InputActionPhase.Canceled;
        }
        smm.sandingCursor = pointer.position.ReadValue();
    }

    // シーン遷移前に入力を止める
    public void ClearInputs()
    {
        // Nothing here sets isActive back to true, so after this call Update no longer writes the
        // phase or the cursor.
        isActive = false;
        smm.sandingPhase = InputActionPhase.Waiting;
    }
}
