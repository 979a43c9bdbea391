/*
 * Builds the rescue team's behaviour trees and registers them with AIEngine under lookup keys.
 * Trees hand units to one another through SetB3 nodes naming another key. A worker moves from
 * runToWork to returnToBaseSwitch to runToBase and then idle. The dog moves from dogRunToWork
 * through dogSwimToWork and dogSwimToShore, then to returnToBaseSwitch. A shared pathFollowing
 * tree runs blackboard actions on arrival and then switches to the empty brain.
 */
using EditorEvents;
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.game.logic;
using ni.game.logic.features;
using ni.utils.str;

namespace rescueteam.ai
{
    public class RescueTeamAI
    {
        /// <summary>
        /// Three relax sequences, each given the value 1, for PlayAnimation to choose from.
        /// </summary>
        private static readonly IdleAnimationFeature.Animation[] idleAnimations = new[]
        {
            new IdleAnimationFeature.Animation(Str.create("relax1"), 1), 
            new IdleAnimationFeature.Animation(Str.create("relax2"), 1), 
            new IdleAnimationFeature.Animation(Str.create("relax3"), 1)
        };
        
        public static void initAI()
        {
            // Succeeds only while the running-to-work flag is set and the unit has arrived, then
            // clears the flag; the worker and dog trees share it.
            Node condition = new Sequence("runToWork",
                new IfBoolVar(SystemStrings.str_IsRunningToWork), 
                new IfAtPlaceNode(), 
                new SetBoolVar(SystemStrings.str_IsRunningToWork, false)
                );
            
            // Cancelled work switches the unit to the return-to-base tree. As the first child of
            // both selectors below, it takes priority over work.
            Node probRoot = new Sequence("returnToBase",
                new IfWorkCancelledNode(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch)
                );

            // StopThink clears the call stack and returns Running, so once a unit takes work, this
            // pass stops there.
            Node lookForWork = new Sequence("lookForWork",
                new IfThereIsWorkNode(),
                new GetWorkNode(),
                new StopThink()
                );

            // AlwaysSuccess lets the enclosing sequence go on whether or not new work was found.
            Node afterWork = new Sequence("afterWork",
                new AlwaysSuccess(lookForWork));

            // Succeeds when the unit should skip idling: the finish flag is set, it lacks the
            // worker role, or work is waiting.
            Node ifMustGo = new Selector("ifMustGo", 
                new IfBoolVar(SystemStrings.str_actorBagOnFinish),
                new NegationDecorator(new CheckRole(Str.create("worker")) ),
                new IfThereIsWorkNode()
                );
            
            // The idle animation plays only when ifMustGo fails; this same node instance is reused
            // in two trees.
            Node idle = new Selector("playIdleAnimation", ifMustGo, new PlayAnimation(idleAnimations));

            Node runToWork = new Sequence("rotateBandit",
                new UnitWorkNode(),
                new DoWorkerActions(),
                idle,
                new SetAnimation(SystemStrings.str_actorSequenceOnFinish, true),
                afterWork);

            Node workingNow = new Sequence("workingNow",
                condition,
                runToWork, 
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch));

            Node workTree = new Selector("selector",
                probRoot, 
                workingNow);

            Node runToBaseSwitch = new Sequence("returnToBaseSwitch",
                new ReturnToBaseNode(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_runToBase));

            Node runToBase = new Sequence("runToBase",
                new IfAtPlaceNode(),
                new SetAnimation(null, false),
                new ParkAtBaseNode(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_idle));
            
            // Picking up new work is tried before continuing to the base.
            Node runToBaseOrIdle = new Selector("sel",
                lookForWork,
                runToBase);
            
            // The dog's way of finishing: land, idle, then look for work before switching to
            // return-to-base.
            Node dogOutWater = new Sequence("dogReturning",
                new IfAtPlaceNode(),
                new DogOutWater(),
                idle,
                new SetAnimation(SystemStrings.str_actorSequenceOnFinish, true),
                afterWork,
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch)
                );
            
            Node dogInWater = new Sequence("dogSwimming", 
                new IfAtPlaceNode(),
                new UnitWorkNode(),
                new DoWorkerActions(),
                new MoveToShore(), 
                new SetB3(AIEngine.myLookupTable, RescueTeamStrings.str_dogSwimToShore));
            
            // The same as the worker's start, but DogIntoWater replaces the work steps and the dog
            // moves on to the swimming tree.
            Node dogRunToWork = new Sequence("dogRunToWork", 
                condition, 
                new DogIntoWater(), 
                new SetB3(AIEngine.myLookupTable, RescueTeamStrings.str_dogSwimToWork));

            Node dogSelector = new Selector("dogSelector", 
                probRoot, dogRunToWork);
            
            // b3 setup
            AIEngine.addBTree(SystemStrings.str_returnToBaseSwitch, runToBaseSwitch);
            AIEngine.addBTree(SystemStrings.str_runToWork, workTree);
            AIEngine.addBTree(SystemStrings.str_runToBase, runToBaseOrIdle);
            AIEngine.addBTree(SystemStrings.str_idle, lookForWork);
            AIEngine.addBTree(SystemStrings.str_emptyBrain, new EmptyNode());
            AIEngine.addBTree(RescueTeamStrings.str_dogSwimToShore, dogOutWater);
            AIEngine.addBTree(RescueTeamStrings.str_dogSwimToWork, dogInWater);
            AIEngine.addBTree(RescueTeamStrings.str_dogRunToWork, dogSelector);
            
            // Used by DogOutWater as the brain of a rescued person walking home.
            Node pathFollowingTree = new Sequence("pathFollowing",
                new IfAtPlaceNode(),
                new DoActionsFromBlackboard(SystemStrings.str_actionsAtPlace),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_emptyBrain)
            );
            
            AIEngine.addBTree(SystemStrings.str_pathFollowing, pathFollowingTree);
        }
    }
}
