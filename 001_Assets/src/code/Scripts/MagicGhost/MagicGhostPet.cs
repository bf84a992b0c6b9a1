/*
 * Makes a pet follow its owning player. Init builds a model named by an attribute of the player's
 * equipped item and parents it under the client's "Player" transform. It then registers the Idle
 * and Move states and enters Idle. Update ticks the current state each frame, the states steer
 * toward GetTargetPosition, and Release destroys the model.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class MagicGhostPet: Pet
    {
        float m_fVelocity;
        float m_fRange;
        Vector3 m_vPlace;

        public float Velocity { get { return m_fVelocity; } set { m_fVelocity = value; } }
        public float PlayerRange { get { return m_fRange; } set { m_fRange = value; } }

        public MagicGhostPet ()
        {
        }

        public override void Init (Player player)
        {
            base.Init (player);

            // Horizontal gap from the camera target, which GetTargetPosition adds or subtracts
            // depending on facing.
            m_fRange = 0.8f;

            Item item = player.IMagicGhostMgr.CurrentEquipMG;
            string contextName = item.GetAttribute ("mgmonsterhag").AttributeValue.AsString ();

            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            PetEntityTemplate = entityTemplateTable.GetEntityTemplate (contextName);

            Transform playerTrans = GameClient.Instance.transform.Find ("Player");

            gameObject= Singleton<UIModelHelper>.Instance.GetEntityGameObject(contextName);
            gameObject.transform.parent=playerTrans;
            Transform directTrans=gameObject.transform.GetChild(0);
            // Only the first child is scaled, uniformly by the template's m_fPetScale; the pet
            // states play their animations on that same child.
            directTrans.localScale=new Vector3(PetEntityTemplate.m_fPetScale,PetEntityTemplate.m_fPetScale,PetEntityTemplate.m_fPetScale);
            // gameObject must be assigned before this call because GetTargetPosition reads its
            // transform.
            gameObject.transform.position = GetTargetPosition();
            gameObject.SetActive (true);

            IPetFSM.AddState ((int)Pet.PetState.Idle, new PetIdleState (), this);
            IPetFSM.AddState ((int)Pet.PetState.Move, new PetMoveState (), this);
            IPetFSM.GotoState ((int)Pet.PetState.Idle);
        }

        public override void Update ()
        {
            base.Update ();

            if (IPetFSM.CUR_STATE != null)
            {
                IPetFSM.CUR_STATE.Tick (BtDateTime.DeltaTime);
            }
        }

        public override void Release ()
        {
            base.Release ();

            GameObject.Destroy (gameObject);
            gameObject = null;
        }

        /// <summary>
        /// Facing RIGHT puts the pet range units to the left of the camera target, otherwise to the
        /// right, raised by m_fPetHeight and moved 1.1 toward negative z. Example: target (5, 2,
        /// 0), range 0.8, facing RIGHT gives (4.2, 2 + height, -1.1).
        /// </summary>
        public override Vector3 GetTargetPosition ()
        {
            Vector3 pos = this.gameObject.transform.position;
            if (OwnPlayer.p_kPerformerObject.p_eDirection==Direction.RIGHT) {
				float newX=OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.x - m_fRange;
				return new Vector3 (newX,OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.y+PetEntityTemplate.m_fPetHeight,OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.z-1.1f);
			}
			float f_X=OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.x + m_fRange;
			return new Vector3 (f_X,OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.y+PetEntityTemplate.m_fPetHeight,OwnPlayer.p_kPerformerObject.p_kCameraTarget.position.z-1.1f);
        }
    }
}
