/*
 * Wraps its content in a view that fills the available space and lets the user drag that content
 * around, plus a pinch handler that scales it about the pinch point. Dragging is switched on and
 * off through OnOf, which attaches or detaches the pan handler; pan and pinch keep their
 * translations in separate fields between gestures.
 */
using System;
using System.Linq;

namespace XOApp.Containers;

public partial class PanContainer : ContentView
{
    /// <summary>
    /// One recognizer serves the view's whole lifetime; OnOf toggles only the handler attached to
    /// it, not the recognizer itself.
    /// </summary>
    PanGestureRecognizer panGesture = new PanGestureRecognizer();

    double x, y, xOffset = 0, yOffset = 0;

    public bool IsTurnedOn;

    public PanContainer()
    {
        GestureRecognizers.Add(panGesture);

        HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true);
        VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    /// <summary>
    /// IsTurnedOn starts false, so the first call turns dragging on and returns true; each later
    /// call flips it and returns the new state.
    /// </summary>
    public bool OnOf()
    {
        IsTurnedOn = !IsTurnedOn;

        if(IsTurnedOn == true)
        {
            panGesture.PanUpdated += OnPanUpdated;

            return IsTurnedOn;
        }
        else
        {
            panGesture.PanUpdated -= OnPanUpdated;

            return IsTurnedOn;
        }
    }

    void OnPanUpdated(object? sender, PanUpdatedEventArgs e)
    {
        switch (e.StatusType)
        {
            case GestureStatus.Running:

                // TotalX and TotalY are measured from where the current drag began, so the stored
                // x and y are added: content left at 30 and dragged 10 further ends at 40.
                Content.TranslationX = x + e.TotalX;
                Content.TranslationY = y + e.TotalY;

                break;

            case GestureStatus.Completed:

                // Saved only on Completed, so a cancelled drag leaves the starting point of the
                // next drag unchanged.
                x = Content.TranslationX;
                y = Content.TranslationY;

                break;
        }
    }

    private double currentScale = 1;
    private double startScale = 1;

    private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
    {
        if (e.Status == GestureStatus.Started)
        {
            startScale = Content.Scale;
            Content.AnchorX = 0;
            Content.AnchorY = 0;
        }
        if (e.Status == GestureStatus.Running)
        {
            // Calculate the scale factor to be applied.
            currentScale += (e.Scale - 1) * startScale;
            // Scale never drops below 1: starting from 1 with startScale 1, an e.Scale of 0.8
            // gives 0.8, which is raised back to 1.
            currentScale = Math.Max(1, currentScale);

            // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
            // so get the X pixel coordinate.
            double renderedX = (Content.X) + xOffset;
            double deltaX = renderedX / Width;
            double deltaWidth = Width / (Content.Width * startScale);
            double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

            // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
            // so get the Y pixel coordinate.
            double renderedY = (Content.Y) + yOffset;
            double deltaY = renderedY / Height;
            double deltaHeight = Height / (Content.Height * startScale);
            double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

            // Calculate the transformed element pixel coordinates.
            double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
            double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

            // Apply translation based on the change in origin.
            Content.TranslationX = Math.Clamp(targetX, -Content.Width * (currentScale - 1), 0);
            Content.TranslationY = Math.Clamp(targetY, -Content.Height * (currentScale - 1), 0);

            // Apply scale factor.
            Content.Scale = currentScale;
        }
        if (e.Status == GestureStatus.Completed)
        {
            xOffset = Content.TranslationX;
            yOffset = Content.TranslationY;
        }
    }
}
