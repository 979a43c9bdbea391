/*
 * Shows a picture in a full-screen window that closes on click. A caller sets the sprite path with
 * setPicturePath and then calls run. run loads the sprite into the "picture" child and runs a move
 * on it. A mouse-up destroys the window only after that move's callback has cleared myBlock.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;
using ni.ui;
using ni.game.gameresources.events;
using ni.manuscript;
using ni.logic;
using rescueteam.logic;
using ni.camera;
using ni.events;
using UnityEngine;
using Tweening;

namespace rescueteam.ui
{
    public class ArtViewWindow : UIWindowBaseObject
    {
        protected override void onCreated()
        {
            base.onCreated();

            // Doubling the world position of the screen's top-right corner gives the full view
            // size when the camera is centred on the origin.
            var screenSizeInWorld = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

            setWindowSize(new Vector2(screenSizeInWorld.x * 2, screenSizeInWorld.y * 2));
            registerHoverCollider(gameObject.GetComponent<Collider>());
        }

        protected override void onMouseUp(bool isRButton = false)
        {
            // Clicks that arrive before run's move finishes are ignored. Setting myBlock before
            // destroy keeps a second click from destroying the window again.
            if(myBlock)
            {
                return;                
            }
            
            myBlock = true;
            
            destroy();
        }
        
        public void setPicturePath(Str path)
        {
            myPicturePath = path;
        }
        
        public void run(Audio.ActionCallback complete = null)
        {
            SpriteObject picture = getChildByName<SpriteObject>("picture");

            if(picture != null)
            {
                picture.setSprite(myPicturePath, false);
                
                MoveAnimator.moveTo(picture, picture.transform.localPosition, delegate()
                {                
                    myBlock = false;
                    
                    if(complete != null)
                    {
                        complete();
                    }
                });
            }
        }

        private Str myPicturePath;
        /// <summary>
        /// Starts true, so the window cannot close until run's callback clears it. Without a
        /// "picture" child the flag stays true.
        /// </summary>
        private bool myBlock = true;
    }
}
