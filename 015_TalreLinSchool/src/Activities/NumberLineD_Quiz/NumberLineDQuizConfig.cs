/*
 * Settings for the number-line quiz: value range, card count, representation list, star mode and
 * zoom limits. The constructor defaults to showing tens, zooming at start, and a zoom size cap of
 * 100.
 */
using System;
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberLineD_Quiz
{
    public class NumberLineDQuizConfig : ActivityQuizConfig
    {
	    public int RangeMin { get; set; }
	    public int RangeMax { get; set; }
	    public int CardMax { get; set; }
	    public int CardMin { get; set; }
	    public string LRep { get; set; }
	    public int Mode { get; set; }
	    public Boolean ZoomAtStart { get; set; }
	    public int SizeMaxForZoom { get; set; }
	    public Boolean ShowTens { get; set; }

	    public NumberLineDQuizConfig()
	    {
		    ShowTens = true;
		    ZoomAtStart = true;
		    SizeMaxForZoom = 100;
	    }
    }
}
