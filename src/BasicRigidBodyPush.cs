using UnityEngine;

[RequireComponent(typeof(CharacterController))]
    public class BasicRigidBodyPush : MonoBehaviour
    {
        public LayerMask pushLayers;
        public bool canPush;
        [Range(0.5f, 5f)] public float strength = 1.1f;

        void OnControllerColliderHit(ControllerColliderHit hit)
        {
            // When canPush is false, hits are ignored. The CharacterController raises this for
            // each collision while it moves.
            if (canPush) PushRigidBodies(hit);
        }

        void PushRigidBodies(ControllerColliderHit hit)
        {
            // https://docs.unity3d.com/ScriptReference/CharacterController.OnControllerColliderHit.html

            // Get the object we hit
            Rigidbody hitRigidbody = hit.collider.attachedRigidbody;

            // Make sure the object is dynamic (not static or kinematic)
            if (hitRigidbody == null || hitRigidbody.isKinematic) return;

            // Check if the object is on the correct layer(s)
            var bodyLayerMask = 1 << hitRigidbody.gameObject.layer;
            // A body on layer 8 gives mask 256. It is skipped unless that bit is set in
            // pushLayers.
            if ((bodyLayerMask & pushLayers.value) == 0) return;

            // We dont want to push objects below us
            if (hit.moveDirection.y < -0.3f) return;

            // Apply the push
            Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
            // The y component is dropped so pushes stay horizontal. At the default strength, the
            // impulse is 1.1 times the horizontal move direction.
            hitRigidbody.AddForce(pushDir * strength, ForceMode.Impulse);
        }
    }
