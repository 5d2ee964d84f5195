/*
 * Lets the local player pick up and drop networked sandbox items with Unity Input System actions,
 * while the server decides the outcome. One "PickupItem" action toggles between the two. With
 * nothing held, it casts a ray from the pointer position (read from "RaycastDropPosition") against
 * the item layer and sends a pickup command. With an item held, it casts against the ground layer
 * and sends a drop command. The server rechecks reach and item state, then updates the synced held
 * item, whose hook raises a client event. When the server stops, any held item is dropped near the
 * player.
 */
using System;
using Mirror;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.FSandbox.InputSystem;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace Quantum.Seed.Modules.FSandbox {
    public abstract class SandboxItemInteractionLogic : QuantumNetworkBehaviour, ISandboxItemInteraction {
        /// <summary>
        /// Used both as the client ray's maximum length and as the server's reach radius around the
        /// player.
        /// </summary>
        [SerializeField] protected float pickupRange = 100;

        [SerializeField] protected LayerMask itemLayer;

        [SerializeField] protected LayerMask groundLayer;

        /// <summary>
        /// Added above the ground hit in getNearestGroundPosition, so a fallback drop lands this
        /// far above the ground.
        /// </summary>
        [SerializeField] protected float fallbackDropHeight = 3;

        [FormerlySerializedAs("handTransform")] [SerializeField]
        protected Transform heldItemContainer;

        [SerializeField] protected InputActionAsset inputActions;
        protected InputAction raycastDropPositionInputAction;

        /// <summary>
        /// Only the server writes this. On clients, the hook runs whenever the synced value
        /// changes.
        /// </summary>
        [SyncVar(hook = nameof(onHeldItemChanged))]
        protected NetworkIdentity heldItem;

        protected Camera camera;

        public event Action<NetworkIdentity, NetworkIdentity> Client_OnHeldItemChanged;


        protected override void Awake() {
            // Set first so that held-item state flows only from server to clients. Awake runs
            // before OnEnable, so the input asset exists when the actions are subscribed.
            syncDirection = SyncDirection.ServerToClient;
            loadCamera();
            loadInputSystem();
        }

        protected virtual void loadCamera() {
            camera = Camera.main;
        }

        protected virtual void loadInputSystem() {
            if (inputActions == null) {
                // Without an asset from the inspector, each call builds a new generated asset, so
                // this component gets its own action instances.
                inputActions = new FirstPersonSandboxInputSystem().asset;
            }
        }

        protected virtual void OnEnable() {
            enablePickupItemAction();
            enableRaycastDropPositionAction();
        }

        /// <summary>
        /// Adds onPickupItem to the action's performed event. Calling this again without
        /// disablePickupItemAction would run onPickupItem twice per press.
        /// </summary>
        public virtual void enablePickupItemAction() {
            InputAction pickupItemInputAction = getItemInputActionMap().FindAction("PickupItem");

            pickupItemInputAction.performed += onPickupItem;
            pickupItemInputAction.Enable();
        }

        protected virtual void enableRaycastDropPositionAction() {
            InputActionMap inputActionMap = getItemInputActionMap();

            // Kept in a field because pickupItem and dropItem read the pointer's screen position
            // from it on every press.
            raycastDropPositionInputAction = inputActionMap.FindAction("RaycastDropPosition");
            raycastDropPositionInputAction.Enable();
        }

        protected virtual void OnDisable() {
            disablePickupItemAction();
            disableRaycastDropPositionAction();
        }

        public virtual void disablePickupItemAction() {
            InputAction pickupItemInputAction = inputActions.FindActionMap("Item").FindAction("PickupItem");

            pickupItemInputAction.performed -= onPickupItem;
            pickupItemInputAction.Disable();
        }

        protected virtual void disableRaycastDropPositionAction() {
            // Null-conditional because OnDisable can run before enableRaycastDropPositionAction
            // has stored the action.
            raycastDropPositionInputAction?.Disable();
        }

        protected virtual void onHeldItemChanged(NetworkIdentity _old, NetworkIdentity _new) {
            Client_OnHeldItemChanged?.Invoke(_old, _new);
        }


        protected virtual InputActionMap getItemInputActionMap() {
            return inputActions.FindActionMap("Item");
        }

        /// <summary>
        /// Every instance of this component receives the input callback, so only the local player's
        /// copy acts. The choice between pickup and drop uses the client's last synced heldItem.
        /// </summary>
        protected virtual void onPickupItem(InputAction.CallbackContext _context) {
            if (!isLocalPlayer) {
                return;
            }

            if (heldItem == null) {
                pickupItem();
                return;
            }

            dropItem();
        }


        public virtual void dropItem() {
            // A ray from the camera through the pointer position, limited to ground within
            // pickupRange. A miss sends no command.
            if (!Physics.Raycast(camera.ScreenPointToRay(raycastDropPositionInputAction.ReadValue<Vector2>()), out RaycastHit hit, pickupRange, groundLayer)) {
                return;
            }

            Vector3 dropPosition = hit.point;

            cmdDropItem(dropPosition);
        }

        /// <summary>
        /// Drops the item where it currently is and keeps its current rotation. The rotation is
        /// saved and restored because server_drop hands the item to its strategy, which may change
        /// it.
        /// </summary>
        [Server]
        public virtual void server_cancelPickupItem() {
            if (heldItem != null && heldItem.TryGetComponent(out ISandboxItem item)) {
                Transform itemTransform = item.getTransform();
                Quaternion rot = itemTransform.rotation;
                item.server_drop(itemTransform.position);
                item.getTransform().rotation = rot;
                heldItem = null;
            }
        }

        [Command]
        protected virtual void cmdDropItem(Vector3 _dropPosition) {
            // The client's ray starts at the camera, so the server rechecks the distance from the
            // player's own position before dropping.
            if (heldItem != null && isWithinReach(_dropPosition)) {
                server_dropItem(heldItem, _dropPosition);
            }
        }

        private bool isWithinReach(Vector3 _position) {
            // Comparing squared lengths avoids a square root. With a range of 100, a point 99 away
            // gives 9801 ≤ 10000 and is accepted, while a point 101 away gives 10201 and is
            // refused.
            return (_position - transform.position).sqrMagnitude <= pickupRange * pickupRange;
        }

        [Server]
        protected virtual void server_dropItem(NetworkIdentity _itemNetIdentity, Vector3 _dropPosition) {
            // heldItem is cleared only when the identity carries an ISandboxItem; otherwise it
            // stays set.
            ISandboxItem item = _itemNetIdentity.GetComponent<ISandboxItem>();
            if (item != null) {
                item.server_drop(_dropPosition);
                heldItem = null;
            }
        }

        public virtual void pickupItem() {
            // The same ray as the drop, but against the item layer. GetComponentInParent finds the
            // item even when the hit collider is on a child.
            if (!Physics.Raycast(camera.ScreenPointToRay(raycastDropPositionInputAction.ReadValue<Vector2>()), out RaycastHit hit, pickupRange, itemLayer)) {
                return;
            }

            ISandboxItem item = hit.collider.GetComponentInParent<ISandboxItem>();
            // A client-side filter from synced state; cmdPickupItem checks again on the server.
            if (item == null || item.isPickedUp()) {
                return;
            }
            cmdPickupItem(item.getNetIdentity());
        }

        [Command]
        protected virtual void cmdPickupItem(NetworkIdentity _itemNetIdentity) {
            // The identity arrives null if the item no longer exists on the server. A player who
            // already holds an item, whose sync has not reached the client yet, picks up nothing.
            if (heldItem != null || _itemNetIdentity == null || !isWithinReach(_itemNetIdentity.transform.position)) {
                return;
            }

            ISandboxItem item = _itemNetIdentity.GetComponent<ISandboxItem>();
            // If two players send commands for the same item, the first pickup sets its picked-up
            // flag, so the second is refused here.
            if (item != null && !item.isPickedUp()) {
                server_pickupItem(_itemNetIdentity);
            }
        }

        [Server]
        protected virtual void server_pickupItem(NetworkIdentity _itemNetIdentity) {
            ISandboxItem item = _itemNetIdentity.GetComponent<ISandboxItem>();
            if (item != null) {
                // Set before server_pickUp so the player's synced state points at the item in the
                // same server step.
                heldItem = _itemNetIdentity;
                item.server_pickUp(netIdentity);
            }
        }


        public virtual ISandboxItem getHeldItem() {
            return heldItem == null ? null : heldItem.GetComponent<ISandboxItem>();
        }

        public NetworkIdentity getHeldItemIdentity() {
            return heldItem;
        }


        /// <summary>
        /// Changes only this player's reference. A null argument clears it; the item's own
        /// picked-up flag and owner are left as they are.
        /// </summary>
        public virtual void server_setHeldItem(ISandboxItem _item) {
            if (_item == null) {
                heldItem = null;
            }
            else {
                heldItem = _item.getNetIdentity();
            }
        }

        public override void OnStopServer() {
            base.OnStopServer();
            // Keeps a held item from being left attached to a player whose server is going away.
            server_dropItemToNearestGround();
        }

        [Server]
        public virtual void server_dropItemToNearestGround() {
            if (heldItem == null) {
                return;
            }

            Vector3 dropPosition = getNearestGroundPosition();
            server_dropItem(heldItem, dropPosition);
        }

        protected virtual Vector3 getNearestGroundPosition() {
            Transform playerTransform = transform;
            // Probes two units in front of the player and casts straight down with no length
            // limit. For a player at (0,5,0) facing +z, the probe is (0,5,2); ground at (0,0,2)
            // gives (0,3,2) with a height of 3. With no ground below, the probe point itself is
            // returned.
            Vector3 possibleDropPosition = playerTransform.position + playerTransform.forward * 2;
            if (Physics.Raycast(possibleDropPosition, Vector3.down, out RaycastHit hit, Mathf.Infinity, groundLayer)) {
                return hit.point + Vector3.up * fallbackDropHeight;
            }

            return possibleDropPosition;
        }

        public virtual Transform getHeldItemContainer() {
            return heldItemContainer;
        }
    }
}
