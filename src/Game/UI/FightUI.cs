/*
 * Sets up the player's combat UI and reacts to death, respawn and kill events. Init loads the move
 * input, weapon input, aim area, health bars and targeting from Resources and connects them to the
 * player's tank. It then subscribes the message handlers. The death and kill banners are created
 * on first use and reused after that.
 */
using Game.Unit;
using UnityEngine;

namespace Game.UI
{
    public class FightUI : MonoBehaviour
    {
        Game.Unit.UnitObject playerTank;
        DeathMessage deathMessage;
        KillMessage killMessage;

        public void Init(Game.Unit.UnitObject playerTank)
        {
            this.playerTank = playerTank;

            //inputMove
            var persMove = Instantiate(Resources.Load<GameObject>("UI/InputMove")).GetComponentInChildren<InputMove>();
            persMove.Init();
            // The move delegate reads persMove.WorldDirection each time it is called, so the tank
            // follows the input's current direction.
            playerTank.UnitController.SetControl(new UnitController.MoveDirection(() => { return persMove.WorldDirection; }));

            //inputWeapon
            InputWeapon inputWeapon = Instantiate(Resources.Load<GameObject>("UI/InputWeapon")).GetComponentInChildren<InputWeapon>();
            inputWeapon.Init(playerTank.WeaponController);

            //AimArea
            AimArea aimArea = Instantiate(Resources.Load<AimArea>("UI/AimArea"), playerTank.transform);

            //HealthBar
            HealthBarsController healthBarsController = Instantiate(Resources.Load<GameObject>("HealthBarsController")).GetComponentInChildren<HealthBarsController>();
            healthBarsController.Init(playerTank.UnitController);

            //PlayerTargetting
            PlayerTargetting playerTargetting = Instantiate(Resources.Load<GameObject>("PlayerTargetting")).GetComponentInChildren<PlayerTargetting>();
            playerTargetting.Init(playerTank, true);

            //DeathMessage
            playerTank.UnitController.OnDie.AddListener(ShowDeathMessage);
            // OnInit serves as the respawn signal: it hides any death banner that is showing.
            playerTank.UnitController.OnInit.AddListener(OnReSpawn);

            GameInfo.OnKill.AddListener(ShowKillMessage);
        }

        void ShowDeathMessage(DestroyableObject who, DestroyableObject from)
        {
            if (deathMessage == null)
                deathMessage = Instantiate(Resources.Load<GameObject>("DeathMessage")).GetComponentInChildren<DeathMessage>();

            // A null killer passes a null name, which DeathMessage shows as a plain death message.
            deathMessage.Show(from == null ? null : from.Name);
        }

        void ShowKillMessage(DestroyableObject who, DestroyableObject from)
        {
            // Only kills credited to the player's own unit controller show a kill banner.
            if (from != playerTank.UnitController)
                return;

            if (killMessage == null)
                killMessage = Instantiate(Resources.Load<GameObject>("KillMessage")).GetComponentInChildren<KillMessage>();

            killMessage.Show(who.Name);
        }

        void OnReSpawn(DestroyableObject who)
        {
            if (deathMessage != null)
                deathMessage.Hide();
        }
    }
}
