using R = global::ni.game.based.logic.variables.UserProfileVariables;
using SR = global::ni.game.based.SoundResources;
using C = ni.game;
using I = ni.ui.interfaces;
using D = global::ni.ui.defences;
using E = ni.game.based.events;
using CE = ni.events;
using O = ni.game.based.physics.events;
using P = ni.game.based.physics.PhysicsObject;
using ni.utils.math;
using ni.utils.str;
using ni.game.based.game.events;
using ni.game.tutorial;
using ni.game.gameresources.events;
using ni.game.gameresources;
using ni.game.events.universum;
using ni.game.physics.object3d;
using ni.game.physics.events;
using ni.game.logic;
using ni.game.states;
using ni.game.based;
using ni.castomcontrollers;
using ni.game.based.logic.variables;
using ni.game.logic.variables;
using ni.caching;
using ni.game.gameresources.visual;
using ni.rules;
using ni.game.logic.experience;
using ni.game.logic.inventory;
using ni.rules.cards;
using ni.rules.plasticCards;
using ni.rules.decks;
using ni.game.logic.cards;
using ni.game.logic.cards.lite;
using ni.tutorial.game;
using ni.game.tutorial.messages;
using ni.game.tutorial.clickHighlighting;
using ni.game.tutorial.highlighting;
using ni.game.level;
using ni.game.visuallogic.effectZone;
using ni.parsing;
using ni.utils;
using ni.game.based.revision;
using R2 = ni.game.level.revision.RevisionLevelObject;
using ni.game.shooting.firepoints;
using ni.rules.decks.objects;
using ni.ui.defences.hp;
using ni.game.tutorial.experts;
using ni.game.based.ui;
using ni.ui;
using ni.game.@base.ui.universum;
using ni.ui.alignment;
using ni.game.based.text;
using ni.ui.visualparameters;
using ni.games.basement.nibasementscripts.basement;
using ni.utils.arrays;
using ni.game.based.@interface;
using ni.utils.external;
using ni.games.basement.nibasementscripts.basementspeedup;
using ni.game.@base.revision.ui.universum;
using ni.utils.json;
using ni.utils.time;
using ni.camera;
using ni.utils.collections;
using ni.animation.mesh;
using ni.samples;
using ni.game.gameresources.events.logic;
using ni.samples.events;
using ni.rules.decks.actions;
using ni.rules.decks.effects;
using ni.rules.decks.attributes;
using ni.rules.operations.instructions;


namespace rescueteam.ui
{
    public class RescueTeamAuthorsWindow : AuthorsWindow
    {
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
    }
}
