/*
 * Starts a new game in this entry's slot via the MainMenuPanel two transform levels above it.
 */
using UnityEngine;

public class NewGameSlot : GameSlot
{
    public void createGame()
    {
        transform.parent.parent.GetComponent<MainMenuPanel>()
            .newGame(slotNumber);
    }
}
