/*
 * Keeps exactly one of the opened and closed door objects visible, starting closed, and disables
 * the component itself on Awake.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class Room : MonoBehaviour
{
    public GameObject openedDoor;
    public GameObject closedDoor;
    public Transform watcherPosition;
    public Transform principalPosition;
    public GameObject disgustingFood;

    private void Awake()
    {
        openedDoor.SetActive(false);
        closedDoor.SetActive(true);

        this.enabled = false;
    }

    public void OpenDoor()
    {
        closedDoor.SetActive(false);
        openedDoor.SetActive(true);
    }

    public void CloseDoor()
    {
        closedDoor.SetActive(true);
        openedDoor.SetActive(false);
    }
}
