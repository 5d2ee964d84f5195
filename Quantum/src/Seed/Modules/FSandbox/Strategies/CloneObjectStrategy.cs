/*
 * Lets a player carry a sandbox item as copies while the real item is hidden. On pick-up, the
 * server stores the item's rotation in a SyncVar. On each instance, rtcPickUp parents a shrunken
 * copy with its colliders off to the carrier's held-item container and deactivates the real item.
 * For the local player it also makes a full-size screen copy, which a coroutine moves every fixed
 * step to where a pointer ray hits the ground layer, and binds rotate actions that turn that copy
 * and send its rotation to the server. server_drop places the real item with that rotation, and
 * rtcDrop destroys the copies and shows the item again.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;
using System.Collections;
using Quantum.Core.Objects;
using Quantum.Core.Processes;
using Quantum.Seed.Modules.FSandbox.InputSystem;

namespace Quantum.Seed.Modules.FSandbox.Strategies {
    /// <summary>
    /// Holds one carried item at a time: a second pick-up before a drop overwrites clonedHeldItem
    /// and screenClonedItem without destroying the earlier copies.
    /// </summary>
    public class CloneObjectStrategy : QuantumNetworkBehaviour, ISandboxItemInteractionStrategy {
        
        /// <summary>
        /// Maximum ray length in world units; if the ground is farther away, the screen copy stays
        /// where it last was.
        /// </summary>
        [SerializeField]
        protected float raycastDistance = 100f;
        /// <summary>
        /// Size of one rotation step; each handler chooses its sign from the input direction.
        /// </summary>
        [SerializeField]
        protected float rotationDegree = 45f;
        
        protected GameObject clonedHeldItem;
        protected GameObject screenClonedItem;
        protected Camera camera;
        [SerializeField]
        protected LayerMask groundLayer;
        [SerializeField]
        protected InputActionAsset inputActionsAsset;
        protected InputAction raycastDropPositionInputAction;
        /// <summary>
        /// Written only through server-side methods and replicated to clients; server_drop uses it
        /// as the dropped item's orientation.
        /// </summary>
        [SyncVar]
        protected Quaternion screenClonedItemRotation;
        
        protected override void Awake() {
            loadCamera();
            loadInputActionsAsset();
        }

        /// <summary>
        /// Detaches the rotate handlers so the asset's actions stop calling into this destroyed
        /// component.
        /// </summary>
        private void OnDestroy() {
            disableRotateInput();
        }

        protected virtual void loadCamera() {
            camera = Camera.main;
        }

        protected virtual void loadInputActionsAsset() {
            // With no asset assigned, a generated one is used; either way it must contain an
            // "Item" map, because getItemInputActionMap asks FindActionMap to throw when the map
            // is missing.
            if (inputActionsAsset == null) {
                inputActionsAsset = new FirstPersonSandboxInputSystem().asset;
            }
        }
        
        [Server]
        public virtual void server_pickUp(ISandboxItem _sandboxItem, NetworkIdentity _player) {
            server_setScreenClonedItemRotation( _sandboxItem.getTransform().rotation );
        }

        /// <summary>
        /// Every instance that runs this builds the held copy, so everyone sees the item in the
        /// carrier's hands; only the instance whose _player is the local player gets the screen
        /// copy and input bindings.
        /// </summary>
        public virtual void rtcPickUp(ISandboxItem _sandboxItem, NetworkIdentity _player) {
            var _itemCarrier = _player.GetComponent<ISandboxItemInteraction>();
            var _heldItemContainer = _itemCarrier.getHeldItemContainer();
            createHeldItemClone(_sandboxItem, _heldItemContainer);
            if (_player.isLocalPlayer) {
                createScreenItemClone(_sandboxItem);
                enableRotateInput();
                startScreenItemClone();
            }
            _sandboxItem.getGameObject().SetActive(false);
        }

        /// <summary>
        /// createClone copies the item's scale, but these lines then override it, so the held copy
        /// always sits at the container's origin, unrotated, at 0.1 local scale (for example, an
        /// item of scale 2 is still shown at 0.1).
        /// </summary>
        protected virtual void createHeldItemClone(ISandboxItem _sandboxItem, Transform _parent) {
            clonedHeldItem = createClone(_sandboxItem, _parent);
            var _clonedTransform = clonedHeldItem.transform;
            _clonedTransform.localPosition = Vector3.zero;
            _clonedTransform.localRotation = Quaternion.identity;
            _clonedTransform.localScale = .1f*Vector3.one;
            removeColliders(clonedHeldItem);
        }

        /// <summary>
        /// Unparented, so the copy keeps the item's world position, rotation and scale.
        /// </summary>
        protected virtual void createScreenItemClone(ISandboxItem _sandboxItem) {
            screenClonedItem = createClone(_sandboxItem);
            removeColliders(screenClonedItem);
        }

        /// <summary>
        /// Instantiates the item's clone container and copies the item's world position, rotation
        /// and localScale; with a parent, that localScale becomes relative to the new parent.
        /// </summary>
        protected virtual GameObject createClone(ISandboxItem _sandboxItem, Transform _parent = null) {
            var _itemToClone = getItemCloneContainer(_sandboxItem);
            // The item's own clone container is copied, so every item needs one.
            var _cloneItem = _parent == null ? Object.Instantiate(_itemToClone) : Object.Instantiate(_itemToClone, _parent);
            var _cloneTransform = _cloneItem.transform;
            var _itemTransform = _sandboxItem.getTransform();
            _cloneTransform.position = _itemTransform.position;
            _cloneTransform.rotation = _itemTransform.rotation;
            _cloneTransform.localScale = _itemTransform.localScale;
            return _cloneItem;
        }

        protected virtual GameObject getItemCloneContainer(ISandboxItem _sandboxItem) {
            return _sandboxItem.getItemCloneContainer();
        }

        /// <summary>
        /// Colliders are disabled rather than removed; disabled colliders are ignored by physics
        /// contacts and raycasts.
        /// </summary>
        protected virtual void removeColliders(GameObject _gameObject) {
            foreach (var collider in _gameObject.GetComponentsInChildren<Collider>()) {
                collider.enabled = false;
            }
        }

        /// <summary>
        /// _position is not used here; the real placement comes from server_drop. The null checks
        /// let instances without a screen copy, and repeated calls, pass through safely.
        /// </summary>
        public virtual void rtcDrop(ISandboxItem _sandboxItem, Vector3 _position) {
            if (clonedHeldItem != null) {
                Object.Destroy(clonedHeldItem);
                clonedHeldItem = null;
            }
            // Setting screenClonedItem to null also ends processScreenItemClone's loop at its next
            // condition check.
            if (screenClonedItem != null) {
                stopScreenItemClone();
                disableRotateInput();
                Object.Destroy(screenClonedItem);
                screenClonedItem = null;
            }
            _sandboxItem.getGameObject().SetActive(true);
        }

        public LayerMask getGroundLayer() {
            return groundLayer;
        }
        
        [Server]
        public virtual void server_drop(ISandboxItem _sandboxItem, Vector3 _position) {
            var _transform = _sandboxItem.getTransform();
            _transform.position = _position;
            _transform.rotation = screenClonedItemRotation;
            _transform.localScale = Vector3.one;
        }

        protected virtual void startScreenItemClone() {
            MonoProcess.getInstance().StartCoroutine(processScreenItemClone());
        }

        protected virtual void stopScreenItemClone() {
            MonoProcess.getInstance().StopCoroutine(processScreenItemClone());
        }

        /// <summary>
        /// Each fixed step reads the pointer's screen position, casts a ray limited by
        /// raycastDistance and groundLayer, and moves the copy only on a hit. The loop runs until
        /// the copy or the drop-position action is null.
        /// </summary>
        protected virtual IEnumerator processScreenItemClone() {
            while (screenClonedItem != null && raycastDropPositionInputAction != null) {
                var _ray = camera.ScreenPointToRay(raycastDropPositionInputAction.ReadValue<Vector2>());
                if (Physics.Raycast(_ray, out var _hit, raycastDistance, groundLayer)) {
                    placeItemAtHitPoint( _hit );
                }
                yield return new WaitForFixedUpdate();
            }
            yield return null;
        }

        /// <summary>
        /// The rotation is read and written back unchanged, so only the position follows the
        /// pointer; orientation changes come from the rotate handlers.
        /// </summary>
        protected virtual void placeItemAtHitPoint(RaycastHit _hit) {
            var _position = _hit.point;
            var _rotation = screenClonedItem.transform.rotation;
            var _transform = screenClonedItem.transform;
            _transform.position = _position;
            _transform.rotation = _rotation;
        }

        /// <summary>
        /// Stores the drop-position action for the coroutine's loop condition; the rotate actions
        /// are bound only if they exist in the map.
        /// </summary>
        protected virtual void enableRotateInput() {
            var _itemActionMap = getItemInputActionMap();
            enableRotateAction(_itemActionMap, "RotateX", onRotateX);
            enableRotateAction(_itemActionMap, "RotateY", onRotateY);
            enableRotateAction(_itemActionMap, "RotateZ", onRotateZ);
            enableRaycastDropPositionInputAction(_itemActionMap);
        }

        protected virtual void enableRotateAction(InputActionMap _itemActionMap, string _actionName, System.Action<InputAction.CallbackContext> _action) {
            var _rotateAction = _itemActionMap.FindAction(_actionName);
            if (_rotateAction != null) {
                _rotateAction.performed += _action;
                _rotateAction.Enable();
            }
        }

        protected virtual void enableRaycastDropPositionInputAction(InputActionMap _itemActionMap) {
            raycastDropPositionInputAction = _itemActionMap.FindAction("RaycastDropPosition");
            raycastDropPositionInputAction.Enable();
        }
        
        /// <summary>
        /// Removal works because the same instance method groups produce delegates equal to the
        /// ones that were added.
        /// </summary>
        protected virtual void disableRotateInput() {
            var _itemActionMap = getItemInputActionMap();
            disableRotateAction(_itemActionMap, "RotateX", onRotateX);
            disableRotateAction(_itemActionMap, "RotateY", onRotateY);
            disableRotateAction(_itemActionMap, "RotateZ", onRotateZ);
        }

        protected virtual void disableRotateAction(InputActionMap _itemActionMap, string _actionName, System.Action<InputAction.CallbackContext> _action) {
            var _rotateAction = _itemActionMap.FindAction(_actionName);
            if (_rotateAction != null) {
                _rotateAction.performed -= _action;
                _rotateAction.Disable();
            }
        }

        protected virtual void disableRaycastDropPositionInputAction() {
            raycastDropPositionInputAction?.Disable();
        }

        protected virtual InputActionMap getItemInputActionMap() {
            return inputActionsAsset.FindActionMap("Item", true);
        }
        
        /// <summary>
        /// Any positive y, such as scrolling up, gives -45 with the default step; zero or negative
        /// y gives +45. Rotate(axis, angle) turns around the copy's local axis, and the resulting
        /// world rotation is sent to the server.
        /// </summary>
        protected virtual void onRotateX(InputAction.CallbackContext _context) {
            if (screenClonedItem == null) {
                return;
            }
            var _angle = _context.ReadValue<Vector2>().y > 0 ? -rotationDegree : rotationDegree;
            Debug.Log("onRotateX: " + _angle);
            screenClonedItem.transform.Rotate(Vector3.right, _angle);
            cmdChangeScreenItemRotation(screenClonedItem.transform.rotation);
        }

        protected virtual void onRotateY(InputAction.CallbackContext _context) {
            if (screenClonedItem == null) {
                return;
            }
            float _angle = _context.ReadValue<Vector2>().y > 0 ? -rotationDegree : rotationDegree;
            Debug.Log("onRotateY: " + _angle);
            screenClonedItem.transform.Rotate(Vector3.up, _angle);
            cmdChangeScreenItemRotation(screenClonedItem.transform.rotation);
        }

        protected virtual void onRotateZ(InputAction.CallbackContext _context) {
            if (screenClonedItem == null) {
                return;
            }
            float _angle = _context.ReadValue<Vector2>().y > 0 ? -rotationDegree : rotationDegree;
            Debug.Log("onRotateZ: " + _angle);
            screenClonedItem.transform.Rotate(Vector3.forward, _angle);
            cmdChangeScreenItemRotation(screenClonedItem.transform.rotation);
        }
        
        /// <summary>
        /// requiresAuthority = false lets a client that does not own this object still send its
        /// rotation to the server.
        /// </summary>
        [Command(requiresAuthority = false)]
        protected virtual void cmdChangeScreenItemRotation(Quaternion _rotation) {
            server_setScreenClonedItemRotation(_rotation);
        }

        [Server]
        protected virtual void server_setScreenClonedItemRotation(Quaternion _rotation){
            screenClonedItemRotation = _rotation;
        }

    }

}
