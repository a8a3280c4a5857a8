namespace Plugin.SEM.Infrastructure
{
  using System;

  /// <summary>
  /// Conversion of beam current values.
  /// </summary>
  public static class Conversions
	{
    /// <summary>
    /// Convert <paramref name="spotSize"/> index into beam current, in [A].
    /// </summary>
    /// <remarks>
    /// Added for SBF v3.22.30
    /// <para>
    /// This conversions computes the beam current based on SEM-74 in Rendario.Applications.SystemTestWS.
    /// </para>
    /// </remarks>
    public static double ConvertSpotSizeToBeamCurrent(double spotSize)
    {
      // Formula: 2^(spotSize - 1) * 0.00078125
      double beamCurrentA = 0.00078125 * 1E-9 * Math.Pow(2, spotSize - 1);
      // Spot size 1 gives 0.78125 pA, and each step up doubles the current: spot 10 gives 400 pA.
      // Non-integer spot sizes are accepted.
      return beamCurrentA;
    }

    /// <summary>
    /// Convert beam current (in <paramref name="beamCurrentA"/>. Assume [A] as input) into spot size index.
    /// </summary>
    /// <remarks>
    /// Added for SBF v3.22.30
    /// <para>
    /// This conversions computes the beam current based on SEM-74 in Rendario.Applications.SystemTestWS.
    /// </para>
    /// </remarks>
    public static double ConvertBeamCurrentToSpotSize(double beamCurrentA)
    {
      // Formula: (logn(beamCurrentA / 0.00078125*1E-9)/log(2)) + 1
      var spotSize = (Math.Log10(beamCurrentA / (0.00078125 * 1E-9)) / Math.Log10(2)) + 1;
      // Inverse of ConvertSpotSizeToBeamCurrent: 1E-10 A gives log2(128)+1 = 8. A zero current
      // gives negative infinity and a negative one gives NaN.
      return spotSize;
    }

    /// <summary>
    /// Format <paramref name="beamCurrentA"/> into a string that describes this value, with units.
    /// </summary>
    /// <remarks>
    /// Added for SBF v3.22.30
    /// <para>
    /// If <paramref name="beamCurrentA"/> is above 99pA, display it in nA, otherwise display it in pA.
    /// </para>
    /// </remarks>
    public static string FormatCurrent(double beamCurrentA)
    {
      // The threshold is strict, so exactly 99 pA still prints as "99.00 pA", while 100 pA prints
      // as "0.10 nA".
      if ((beamCurrentA * 1E+12) > 99.0)
        return string.Format("{0:0.00} nA", beamCurrentA * (1E+09));
      else
        return string.Format("{0:0.00} pA", beamCurrentA * (1E+12));
    }

    /// <summary>
    /// Show a table that compares beam current vs spot size.
    /// </summary>
    /// <remarks>
    /// Added for SBF v3.22.31
    /// <para>
    /// Use this table to create the array of values for the C# SpotSizeHelper. This is not meant for SBF usage.
    /// </para>
    /// </remarks>
    public static void ShowTable(string[] args)
    {
      string result = "";
      // Spot size -> Beam current
      for (int spotSize = 1; spotSize <= 10; spotSize++)
      {
        double beamCurrentA = ConvertSpotSizeToBeamCurrent(spotSize);
        result += string.Format("{0}, ", beamCurrentA);
        // Format current to be displayed
        string format = FormatCurrent(beamCurrentA);
        Console.WriteLine("{0:0.0}   {1} ", spotSize, format);
      }
      Console.WriteLine("double []currents = new double[]{{{0}}}; ", result);
      Console.WriteLine("------------------------------");

      // These are the currents for spot sizes 1 to 10, so the reverse pass should print 1.0 to
      // 10.0.
      double[] beamCurrents = new double[] { 7.8125E-13, 1.5625E-12, 3.125E-12, 6.25E-12, 1.25E-11, 2.5E-11, 5E-11, 1E-10, 2E-10, 4E-10 };
      // Beam current -> Spot size
      for (int beam = 0; beam < beamCurrents.Length; beam++)
      {
        var beamCurrent = beamCurrents[beam];
        double spotSize = ConvertBeamCurrentToSpotSize(beamCurrent);
        // Format current to be displayed
        string format = FormatCurrent(beamCurrent);
        Console.WriteLine("{0:0.0}   {1} ", spotSize, format);
      }
      // Blocks on console input; this is for console use only.
      Console.ReadLine();
    }
	}
}
