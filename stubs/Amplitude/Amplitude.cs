// Stand-in for the Amplitude analytics SDK (service not rebuilt): each call prints one line with its properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Amplitude
{
    public static Amplitude Instance { get; } = new Amplitude();

    /// <summary>
    /// Unlike the SDK, which uploads events, these calls only write to the console.
    /// </summary>
    public void logEvent(string evt) => Console.WriteLine("Amplitude: logEvent " + evt);

    public void logEvent(string evt, IDictionary<string, object> eventProperties) =>
        Console.WriteLine("Amplitude: logEvent " + evt + " " + Format(eventProperties));

    public void setUserProperties(IDictionary<string, object> userProperties) =>
        Console.WriteLine("Amplitude: setUserProperties " + Format(userProperties));

    private static string Format(IDictionary<string, object> properties) =>
        "{" + string.Join(", ", (properties ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
}
