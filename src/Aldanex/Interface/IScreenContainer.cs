/*
 * Contract for an object that holds named game screens, adds and removes them, and switches the
 * active one, by instance or name, with a transition.
 */
using System;

namespace Aldanex.Interface
{
    using Gamestate;
    using Transitions;

    interface IScreenContainer
    {
        // active screen
        void changeScreen(GameScreen newScreen, ITransition transition);
        void changeScreen(String newScreen, ITransition transition);

        GameScreen addScreen(GameScreen newScreen, String screenName);
        void removeScreen(GameScreen oldScreen);
        void removeScreen(String oldScreen);
        
    }

}
