/*
 * Holds the tunable parameters for drawing a spiral of dots. Each public field carries a
 * LinearRange attribute. Angle fields hold radians, so their limits are degree expressions
 * converted to radians, for example 360 * π / 180 ≈ 6.283.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Models
{
  
  public class SpiralSettings : SettingsBase
  {
    [LinearRange(0, 100, 0.1)]
    public float CenterSize = 30.0f;

    /// <summary>
    /// The default of 75° becomes about 1.309 radians, which lies between 0 and 6.283.
    /// </summary>
    [LinearRange(0, 360 * Math.PI / 180, 0.1)]
    public float StartAngle = 75.0f * (float)(Math.PI / 180);

    [LinearRange(-360 * Math.PI / 180, 360 * Math.PI / 180, 0.1)]
    public float BendAngle = 90.0f * (float)(Math.PI / 180);

    [LinearRange(-360 * Math.PI / 180, 360 * Math.PI / 180, 0.1)]
    public float AddAngle = 120.0f * (float)(Math.PI / 180);

    [LinearRange(0, 1, 0.01)]
    public float StartDistance = 0.13f;

    [LinearRange(0, 100, 1)]
    public int NumberDots = 20;

    [LinearRange(0, 100, 0.1)]
    public float GaussianHeight = 13.0f;

    [LinearRange(-100, 100, 0.1)]
    public float GaussianCenter = 1.5f;

    [LinearRange(0, 100, 0.1)]
    public float GuassianWidth = 3.5f;

    [LinearRange(0, 1.0f, 0.0001)]
    public float DistanceFactor = 0.005f;

    [LinearRange(-360 * Math.PI / 180, 360 * Math.PI / 180, 0.1)]
    public float SweepAngle = 90 * (float)(Math.PI / 180); // In radians, or else will be off

    [LinearRange(0.1, 10, 0.1)]
    public float SweepPower = 1.0f;

    [LinearRange(-100, 100, 0.1)]
    public float DotSizeAdd = 2f;

    [LinearRange(0.1, 100, 0.1)]
    public float RecursionCutoff = 20f;

    /// <summary>
    /// 1f / 6 is about 0.1667, inside 0 to 0.5. The float literal makes this a float division
    /// rather than an integer one, which would give 0.
    /// </summary>
    [LinearRange(0, 0.5f, 0.01)]
    public float RecursionFactor = 1f / 6;


  }
}
