using System;
using System.Windows;
using System.Windows.Media;

namespace e_inkAPP
{
    /// <summary>
    /// Provides extension methods for <see cref="Visual"/>.
    /// </summary>
    public static class VisualScalingExtensions
    {
        /// <summary>Gets the scaling ratio to a visual's device.</summary>
        /// <remarks>
        /// The visual's device is the screen or printer the visual is rendered on, and
        /// in which its actual pixels, as shown by tools like Screen Ruler, are located.
        /// In a multiple-screen situation, the visual can be considered to have different
        /// devices over the course of its time on screen. In such a situation, the method
        /// uses the device on which the majority of the visual's pixels is located.
        /// </remarks>
        public static Size GetScalingRatioToDevice(this Visual visual)
            => GetTransformInfoToDevice(visual).scalingRatio;

        /// <summary>Gets the scaling ratio and angle to a visual's device.</summary>
        /// <remarks>
        /// The visual's device is the screen or printer the visual is rendered on, and
        /// in which its actual pixels, as shown by tools like Screen Ruler, are located.
        /// In a multiple-screen situation, the visual can be considered to have different
        /// devices over the course of its time on screen. In such a situation, the method
        /// uses the device on which the majority of the visual's pixels is located.
        /// </remarks>
        public static (Size scalingRatio, double scalingAngle) GetTransformInfoToDevice(
            this Visual visual)
        {
            if (visual == null)
                throw new ArgumentNullException(nameof(visual));
            var visualAncestor = VisualRoot(visual);
            // The cast throws InvalidCastException if the returned transform is not a
            // MatrixTransform.
            Matrix transformToAncestor = ((MatrixTransform)visual.TransformToAncestor(visualAncestor)).Value;
            // With no presentation source there is no device transform, and the result is relative
            // to the visual root only, without DPI scaling.
            var compositionTarget = PresentationSource.FromVisual(visual)?.CompositionTarget;
            if (compositionTarget != null) 
                transformToAncestor.Append(compositionTarget.TransformToDevice);
            Vector basicScalingVector = new Vector(1, 0);
            Vector transformedScalingVector = transformToAncestor.Transform(basicScalingVector);
            // Angle in degrees of the transformed unit x vector; Matrix.Rotate also takes degrees,
            // so undoing it leaves only scale (and any skew).
            var scalingAngle = Vector.AngleBetween(basicScalingVector, transformedScalingVector);
            transformToAncestor.Rotate(-scalingAngle);
            var rect = new Rect(new Size(1, 1));
            // The transformed unit rect's size is the scale; e.g. at 150% display scaling with no
            // rotation, the result is (1.5, 1.5) and angle 0.
            rect.Transform(transformToAncestor);
            return (rect.Size, scalingAngle);
        }

        private static Visual VisualRoot(Visual visual)
        {
            if (visual == null)
                throw new ArgumentNullException(nameof(visual));
            Visual visualAncestor = visual;
            DependencyObject dependencyAncestor = VisualTreeHelper.GetParent(visual);
            // Walks to the topmost ancestor, keeping the last Visual seen. Non-Visual parents are
            // passed through but never returned.
            while (dependencyAncestor != null)
            {
                if (dependencyAncestor is Visual) visualAncestor = (Visual)dependencyAncestor;
                dependencyAncestor = VisualTreeHelper.GetParent(dependencyAncestor);
            }
            return visualAncestor;
        }
    }
}
