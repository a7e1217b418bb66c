using Fasterflect;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Mission list entry that reaches the base class's Component field by reflection, so it can
    /// check availability and assign missions for the selected agent and target empire.
    /// </summary>
    public class GremlinMissionEntry : MissionEntry
    {

        /// <summary>
        /// The string must match the field name declared in MissionEntry, or these delegates cannot
        /// bind to it.
        /// </summary>
        public static readonly MemberGetter GetAgentComponent = typeof(MissionEntry).DelegateForGetFieldValue("Component");
        public static MemberSetter SetAgentComponent = typeof(MissionEntry).DelegateForSetFieldValue("Component");

        public GremlinMissionEntry(AgentMission am, AgentComponent parent) : base(am, parent)
        {
        }

        /// <summary>
        /// Reads and writes the base field through the reflection delegates instead of accessing it
        /// directly.
        /// </summary>
        private AgentComponent Component
        {
            get { return (AgentComponent) GetAgentComponent(this); }
            set { SetAgentComponent(this, value);}
        }

        /// <summary>
        /// Updates the button's press state from the cursor and assigns the mission on select.
        /// </summary>
        public void HandleInput2(InputState input)
        {
            if (!HelperFunctions.CheckIntersection(DoMission.Rect, input.CursorPosition))
            {
                DoMission.State = UIButton.PressState.Default;
                return;
            }
            // Plays the hover cue only when the cursor first enters, not on every frame it stays
            // over the button.
            if (DoMission.State != UIButton.PressState.Hover && DoMission.State != UIButton.PressState.Pressed)
            {
                AudioManager.PlayCue("mouse_over4");
            }
            // Hover is set before the button check so that a held left button leaves the state as
            // Pressed.
            DoMission.State = UIButton.PressState.Hover;
            if (input.CurrentMouseState.LeftButton == ButtonState.Pressed)
            {
                DoMission.State = UIButton.PressState.Pressed;
            }
            if (input.InGameSelect)
            {
                // The target empire is passed by its traits name, not as an empire object.
                Component.SelectedAgent.AssignMission(TheMission, EmpireManager.GetEmpireByName(
                    Ship.universeScreen.PlayerLoyalty), Component.mdscreen.SelectedEmpire.data.Traits.Name);
            }
        }

        /// <summary>
        /// Recomputes availability, duration, cost and text indices for the current agent and
        /// target.
        /// </summary>
        public void Initialize2()
        {
            // Reset first so availability from an earlier call never carries over.
            Available = false;
            switch (TheMission)
            {
                // An undercover agent pays 50 to switch to defending, an agent on any other
                // mission switches for free, and an agent already defending gets no entry, with
                // turns and cost left unchanged.
                case AgentMission.Defending:
                    if (Component.SelectedAgent.Mission == AgentMission.Undercover)
                    {
                        Available = true;
                        turns = 25;
                        cost = 50;
                        NameIndex = 2196;
                        DescriptionIndex = 2197;
                        break;
                    }
                    else if (Component.SelectedAgent.Mission != AgentMission.Defending && Component.SelectedAgent.Mission != AgentMission.Undercover)
                    {
                        Available = true;
                        turns = 25;
                        cost = 0;
                        NameIndex = 16;
                        DescriptionIndex = 16;
                        break;
                    }
                    else
                    {
                        break;
                    }

                case AgentMission.Stealing:
                    // Needs a foreign target and an agent that is undercover or arrested. Turns,
                    // cost and text are set even when the mission is unavailable.
                    if (Component.mdscreen.SelectedEmpire != EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 30;
                    cost  = 75;
                    NameIndex = 2188;
                    DescriptionIndex = 2189;
                    break;

                case AgentMission.Recon:
                    if (Component.mdscreen.SelectedEmpire !=
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 50;
                    cost = 75;
                    NameIndex = 2184;
                    DescriptionIndex = 2185;
                    break;

                case AgentMission.InciteInsurrection:
                    if (Component.mdscreen.SelectedEmpire !=
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 30;
                    cost = 75;
                    NameIndex = 2190;
                    DescriptionIndex = 2191;
                    break;

                case AgentMission.Sabatoge:
                    if (Component.mdscreen.SelectedEmpire !=
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 50;
                    cost = 250;
                    NameIndex = 2194;
                    DescriptionIndex = 2195;
                    break;

                case AgentMission.RaiseSecurity:
                    if (Component.mdscreen.SelectedEmpire !=
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 30;
                    cost = 50;
                    NameIndex = 2192;
                    DescriptionIndex = 2193;
                    break;

                case AgentMission.Assassinate:
                    if (Component.mdscreen.SelectedEmpire !=
                        EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty))
                    {
                        if (Component.SelectedAgent.Mission == AgentMission.Undercover ||
                            Component.SelectedAgent.Mission == AgentMission.Arrested)
                        {
                            Available = true;
                        }
                    }
                    turns = 100;
                    cost = 250;
                    NameIndex = 2186;
                    DescriptionIndex = 2187;
                    break;
            }
            // Applies to every mission. With 200 money, a 250 cost mission is unavailable, while
            // money equal to the cost still passes.
            if (EmpireManager.GetEmpireByName(Ship.universeScreen.PlayerLoyalty).Money < cost)
            {
                Available = false;
            }
            // A defeated target blocks every mission, including defending.
            if (Component.mdscreen.SelectedEmpire.data.Defeated)
            {
                Available = false;
            }
        }
    }
}
