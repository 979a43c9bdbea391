/*
 * Manuscript makes this command by calling create on its fabric, then unSerialize fills in the
 * text, point, distance and icon flag. Each execute builds a new window through createMessageBox,
 * copies those values into it, sets it up, hands it to TutorialManager as a balloon and reports
 * done. Manuscript then calls clear, which drops the window reference. A subclass can register
 * under another command name through the protected constructor and make another window by
 * overriding createMessageBox.
 */
using ni.game.based;
using ni.game.tutorial;
using ni.serialization;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
    /// <summary>
    ///     Shows a tutorial box with a "text" beside the scene point ("x", "y"), at a "distance" from it, with or
    ///     without the mouse icon ("mouseIcon"), as the tutorial's balloon (the next box takes its place); done at once.
    /// </summary>
    public class OpenTutorialBox : IManuscriptExpression
    {
        private readonly string myCommand;
        private string myLabel;
        private string myText;
        private Vector2 myTargetPosition;
        private float myTargetDistance;
        /// <summary>
        /// Shows the icon by default; unSerialize keeps that default when the "mouseIcon" key is
        /// missing.
        /// </summary>
        private bool myIsShowMouseIcon = true;
        protected BaseTutorialWindow myMessageWindow;

        public OpenTutorialBox() : this("tutorialBox")
        {
        }

        protected OpenTutorialBox(string command)
        {
            myCommand = command;
        }

        public bool execute(Manuscript script, float deltaTime)
        {
            createMessageBox();
            myMessageWindow.setBoxText(myText);
            myMessageWindow.setTargetPosition(myTargetPosition);
            myMessageWindow.setTargetDistance(myTargetDistance);
            myMessageWindow.setShowMouseIcon(myIsShowMouseIcon);
            myMessageWindow.setup(null);
            TutorialManager.addBalloon(myMessageWindow);
            return true;
        }

        protected virtual void createMessageBox()
        {
            myMessageWindow = BaseObject.createObject<BaseTutorialWindow>(Tweening.GameContext.getApp().getTutorialWindowClass(), true);
        }

        public string getCommand()
        {
            return myCommand;
        }

        public string getLabel()
        {
            return myLabel;
        }

        /// <summary>
        /// Returns the base class, so a subclass used as a fabric must override this to make boxes
        /// of its own type.
        /// </summary>
        public virtual IManuscriptExpression create()
        {
            return new OpenTutorialBox();
        }

        /// <summary>
        /// MemberwiseClone is shallow: a clone shares myMessageWindow with the original until
        /// either one sets it again.
        /// </summary>
        public IManuscriptExpression clone()
        {
            return (IManuscriptExpression)MemberwiseClone();
        }

        public void clear()
        {
            myMessageWindow = null;
        }

        public void serialize(JsonSerializer serializer)
        {
            // The command name is written here but not read back in unSerialize; on loading,
            // Manuscript picks the fabric by this name.
            serializer.add("command", myCommand);
            serializer.add("label", myLabel);
            serializer.add("text", myText);
            serializer.add("x", myTargetPosition.x);
            serializer.add("y", myTargetPosition.y);
            serializer.add("distance", myTargetDistance);
            serializer.add("mouseIcon", myIsShowMouseIcon);
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myLabel = serializer.getString("label");
            myText = serializer.getString("text");
            myTargetPosition = new Vector2(serializer.getFloat("x"), serializer.getFloat("y"));
            myTargetDistance = serializer.getFloat("distance");
            myIsShowMouseIcon = serializer.getBool("mouseIcon", true);
        }
    }
}
