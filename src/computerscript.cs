using UnityEngine;

/// <summary>
/// A computer: connected to a displayscript it shows its screen there while ON. Use hands the
/// player's input to it until Escape or the right mouse button gives it back.
/// </summary>
public class computerscript : MonoBehaviour
{
    public bool connected;
    public bool ON;
    displayscript display;
    RenderTexture screen;
    inputscript user;

    public void Connect(displayscript _display)
    {
        Disconnect();
        if (screen == null)
            screen = new RenderTexture(1024, 768, 24);
        display = _display;
        connected = true;
        display.Connect(this, screen);
        if (display.ON != ON)
            display.Turned();
    }
    public void Disconnect()
    {
        if (display != null)
        {
            display.Disconnect();
            if (display.ON)
                display.Turned();
        }
        display = null;
        connected = false;
    }
    public void Use(inputscript _input)
    {
        user = _input;
    }
    public void Turn()
    {
        ON = !ON;
        if (connected && display.ON != ON)
            display.Turned();
        if (!ON)
            Release();
    }
    void Release()
    {
        if (user != null)
            user.usingComputer = false;
        user = null;
    }
    void Update()
    {
        if (user != null && (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1)))
            Release();
    }
}
