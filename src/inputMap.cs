/*
 * Maps command names to lists of gamepad buttons. Each query returns true if any button mapped to
 * the command is in the asked-for state. The constructor and registerButton are both private, so
 * mappings can only be created from inside the class.
 */
using Microsoft.Xna.Framework.Input;
using Aldanex.Input;
using System.Collections.Generic;

class inputMap {
    /// <summary>
    /// Buttons are stored as ints and cast back to Buttons when queried.
    /// </summary>
    private Dictionary<string, List<int>> buttonMap;
    private inputMap() {
        buttonMap = new Dictionary<string, List<int>>();
    }
    private float getAnalogue(InputState input, string button) {
        // Always returns 0, whatever the input.
        return 0.0f;
    }

    private void registerButton(string command, Buttons _button) {
        // Registering the same button twice adds it twice to the list.
        if(!buttonMap.ContainsKey(command)) {
            buttonMap[command] = new List<int>();
        }
        buttonMap[command].Add((int)_button);
    }
    public bool buttonHit(InputState input, string button) {
        // An unregistered command makes the dictionary indexer throw KeyNotFoundException; the
        // other three queries behave the same way.
        foreach(int i in buttonMap[button]) {
            if(input.buttonHit((Buttons)i)) {
                return true;
            }
        }
        return false;
    }
    public bool buttonRelease(InputState input, string button) {
        foreach (int i in buttonMap[button]) {
            if (input.buttonRelease((Buttons)i)) {
                return true;
            }
        }
        return false;
    }
    public bool buttonDown(InputState input, string button) {
        foreach (int i in buttonMap[button]) {
            if (input.buttonDown((Buttons)i)) {
                return true;
            }
        }
        return false;
    }
    public bool buttonUp(InputState input, string button) {
        foreach (int i in buttonMap[button]) {
            if (input.buttonUp((Buttons)i)) {
                return true;
            }
        }
        return false;
    }
}
