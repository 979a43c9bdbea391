using System;
using System.Collections.Generic;
using Editor;
using EditorEvents;
using ni.events;
using ni.game.logic.features;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.workqueue
{
    /// <summary>
    ///     A work request: an entity to work on by the actors its ActorWorkFeature names. Fired to
    ///     queue it; then kept by the queue and by each worker sent to it (WorkerState.myWorkRequest).
    /// </summary>
    public class AddEntityToQueueEvent : AbstractEvent, IComparable<AddEntityToQueueEvent>
    {
        private static readonly Str str_codeWord = Str.create("codeWord");
        private static int myRequestsCount;

        public readonly ForwardingEntity myEntity;
        public readonly FeatureBase myFeatureBase;
        public readonly ActorWorkFeature myActorWorkFeature;
        public readonly bool myIsActorWorkFeature;
        /// <summary>The entity's blackboard "codeWord": names the swimA/swimB places of a water rescue.</summary>
        public readonly Str myCodeWord;
        public int myWorkersAtWorkPlace;

        private readonly int myOrder = myRequestsCount++;
        private readonly Dictionary<Str, List<ForwardingEntity>> myWorkers = new Dictionary<Str, List<ForwardingEntity>>();

        public AddEntityToQueueEvent(ActorWorkFeature feature, ForwardingEntity entity)
        {
            myEntity = entity;
            myFeatureBase = feature;
            myActorWorkFeature = feature;
            myIsActorWorkFeature = feature != null;
            object codeWord = EntityUtils.getObjectFromBlackboard(entity, str_codeWord);
            myCodeWord = codeWord as Str ?? Str.create(codeWord as string);
        }

        public ActorData getActorData(Str role, int actorNumber = 0)
        {
            return myActorWorkFeature.getActorData(role, actorNumber);
        }

        public List<Str> getActorRoles()
        {
            return myActorWorkFeature.getActorRoles();
        }

        public int getTotalActorsAmount()
        {
            return myActorWorkFeature.getTotalActorsCount();
        }

        public int getRequiredWorkersCount(Str role)
        {
            return myActorWorkFeature.getWorkersAmount(role);
        }

        public int getAssignedWorkersCount(Str role)
        {
            List<ForwardingEntity> workers = getWorkers(role);
            return workers == null ? 0 : workers.Count;
        }

        /// <summary>The workers of the role sent to this work, or null when none.</summary>
        public List<ForwardingEntity> getWorkers(Str role)
        {
            List<ForwardingEntity> workers;
            myWorkers.TryGetValue(role, out workers);
            return workers;
        }

        public void addWorker(Str role, ForwardingEntity worker)
        {
            List<ForwardingEntity> workers = getWorkers(role);
            if (workers == null)
            {
                workers = new List<ForwardingEntity>();
                myWorkers.Add(role, workers);
            }
            workers.Add(worker);
        }

        /// <summary>Calls off the workers on their way: their trees see the work cancelled and send them back.</summary>
        public void cancelWork()
        {
            foreach (List<ForwardingEntity> workers in myWorkers.Values)
            {
                for (int i = 0; i < workers.Count; i++)
                {
                    WorkerState state = workers[i].GetComponent<WorkerState>(WorkerState.index);
                    if (state != null && state.myWorkRequest == this)
                    {
                        state.myIsCancelled = true;
                    }
                }
            }
            myWorkers.Clear();
        }

        /// <summary>Queue order: first requested, first served.</summary>
        public int CompareTo(AddEntityToQueueEvent other)
        {
            return myOrder.CompareTo(other.myOrder);
        }
    }
}
