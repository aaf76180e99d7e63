// Stand-in for the analytics plug-in (EasyAnalytics): prints each call, as an analytics service
// is not rebuilt here.
using System;

public class EasyAnalytics
{
	static EasyAnalytics mInstancia = new EasyAnalytics();
	public static EasyAnalytics Instance { get { return mInstancia; } }

	public void trackerWithTrackingId(string id) { Console.WriteLine("EasyAnalytics.trackerWithTrackingId(" + id + ")"); }
	public void setStartSession(bool inicio) { Console.WriteLine("EasyAnalytics.setStartSession(" + inicio + ")"); }
	public void sendView(string vista) { Console.WriteLine("EasyAnalytics.sendView(" + vista + ")"); }
}
