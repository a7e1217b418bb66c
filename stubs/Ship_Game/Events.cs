// Stand-in for the host game's exploration events, their outcomes and popups: plain state, only what the mod uses.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public class ExplorationEvent
    {
        public List<Outcome> PotentialOutcomes = new List<Outcome>();

        /// <summary>
        /// Applies nothing in this stub, unlike the game, where the outcome takes effect for the
        /// triggering empire.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerOutcome(Empire Triggerer, Outcome triggeredOutcome)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerPlanetEvent(Planet p, Empire Triggerer, PlanetGridSquare eventLocation, Empire PlayerEmpire, UniverseScreen screen)
        {
        }
    }

    public class Outcome
    {
        public int Chance;
        public string TitleText;
        public string DescriptionText;
        public string SecretTechDiscovered;
        public string UnlockTech;
        public bool WeHadIt;
        public bool BeginArmageddon;
        public bool GrantArtifact;
        public int MoneyGranted;
        public float ScienceBonus;
        public float IndustryBonus;
        public bool SelectRandomPlanet;
        public string SpawnBuildingOnPlanet;
        public string SpawnFleetInOrbitOfPlanet;
        public bool RemoveTrigger;
        public string ReplaceWith = "";
        public List<string> TroopsToSpawn = new List<string>();
        public List<string> TroopsGranted = new List<string>();
        public List<string> RemnantShipsToSpawn = new List<string>();
        public List<string> FriendlyShipsToSpawn = new List<string>();
        private Artifact grantedArtifact;
        private Planet selectedPlanet;

        public void SetArtifact(Artifact art) => grantedArtifact = art;
        public Artifact GetArtifact() => grantedArtifact;
        public void SetPlanet(Planet p) => selectedPlanet = p;
        public Planet GetPlanet() => selectedPlanet;
    }

    public class EventPopup : GameScreen
    {
        public ExplorationEvent Event;
        public Outcome Outcome;

        public EventPopup(UniverseScreen s, Empire playerEmpire, ExplorationEvent e, Outcome outcome)
        {
            Event = e;
            Outcome = outcome;
        }

        public EventPopup(UniverseScreen s, Empire playerEmpire, ExplorationEvent e, Outcome outcome, bool TriggerNow)
            : this(s, playerEmpire, e, outcome)
        {
        }
    }

    public class ResearchPopup : GameScreen
    {
        public ResearchPopup(UniverseScreen s, Rectangle dimensions, string uid)
        {
        }
    }
}
