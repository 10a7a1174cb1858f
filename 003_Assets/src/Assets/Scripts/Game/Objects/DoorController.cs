/*
 * A door whose collider blocks passage only while closed, and whose open and close particles
 * switch with it. Start applies the inspector start state; None leaves the collider as it is.
 * OnOpen and OnClose ignore repeats of the current state. Opening at Start plays no particle.
 */
using UnityEngine;

public class DoorController : MonoBehaviour {
  public enum State { None, Open, Close }

  public State start_state;
  public ParticleSystem open_particle;
  public ParticleSystem close_particle;

  /// <summary>
  /// Tracks the last applied state so repeated OnOpen or OnClose calls do nothing.
  /// </summary>
  private State cur_state;
  
  void Start()
  {
    if (start_state == State.Open)
      Open();
    else if (start_state == State.Close)
      Close();
  }

  private void Open()
  {
    collider.enabled = false;
    cur_state = State.Open;
  }

  private void Close()
  {
    collider.enabled = true;
    cur_state = State.Close;

    if (close_particle != null)
      close_particle.Play(true);
  }

  public void OnClose()
  {
    if (cur_state == State.Close) return;

    // The open effect is stopped first, and Close then plays the close effect.
    if (open_particle != null)
      open_particle.Stop(true);

    Close();
  }

  public void OnOpen()
  {
    if (cur_state == State.Open) return;

    if (close_particle != null)
      close_particle.Stop(true);

    if (open_particle != null)
      open_particle.Play(true);

    Open();
  }

  void OnEnable()
  {
    // Runs on every enable, so the object always returns to the wall layer.
    gameObject.layer = LayerMask.NameToLayer("wall");
  }
}
