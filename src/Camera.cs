/*
 * Holds a camera's position, look-at point, view matrix and projection matrix as plain get/set
 * values. Nothing here derives the matrices from the position or look-at point, so a caller that
 * moves the camera must rebuild and set CameraViewMatrix itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Cars;

namespace Cars
{
    /// <summary>
    /// Camera.
    /// </summary>
    public class Camera
    {
        // Position of the camera 
        private Vector3 cameraPosition = new Vector3(0.0f, 60.0f, 120.0f);

        /// <summary>
        /// Defaults to 60 units up and 120 back along Z, looking at the origin.
        /// </summary>
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { cameraPosition = value; }
        }

        // Point at which the camera is looking at 
        private Vector3 cameraLookAt = new Vector3(0.0f, 0.0f, 0.0f);

        public Vector3 CameraLookAt
        {
            get { return cameraLookAt; }
            set { cameraLookAt = value; }
        }

        // matrices used to render the scene
        private Matrix cameraProjectionMatrix;

        public Matrix CameraProjectionMatrix
        {
            get { return cameraProjectionMatrix; }
            set { cameraProjectionMatrix = value; }
        }

        private Matrix cameraViewMatrix;

        public Matrix CameraViewMatrix
        {
            get { return cameraViewMatrix; }
            set { cameraViewMatrix = value; }
        }
    }
}
