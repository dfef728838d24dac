/*
 * Objective whose state is one space-separated _param string: days to illness, current disease,
 * cure end in ticks, thermometer flag and the disease being cured. reset counts the days down and
 * picks a disease, and startDone starts a cure lasting secondsForCure. parameterSet marks the
 * objective done and awards points once that time has passed, and ToString(0) gives the status or
 * a countdown.
 */
using UnityEngine;
using System;


public class IllnessObjective : Objective
{
	public int minDays;
	public int maxDays;
	public int minDaysForSureIllness;
	public string withoutIllnessBaseName;
	public string curedBaseName;
	public string notInCureBaseName;
	public string notWithPatologyBaseName;
	public string[] patologiesBaseNames;
	public int secondsForCure = 1800;

	protected System.Random r = new System.Random();

	/// <summary>
	/// The order must match the Split indices the properties read; the flag is stored as 1 or 0.
	/// </summary>
	protected void setParam(int daysToIllness, int currentDisease, long healtyAtTicks, bool termometerGiven, int curingDisease){
		_param = daysToIllness + " " + currentDisease + " " + healtyAtTicks + " " + (termometerGiven?1:0) + " " + curingDisease;
	}

	public int daysToIllness{
		get{
			try{
				return Convert.ToInt32(_param.Split(' ')[0]);
			}catch{
				return -1;
			}
		}
	}

	public int currentDisease{
		get{
			try{
				return Convert.ToInt32(_param.Split(' ')[1]);
			}catch{
				return 0;
			}
		}
	}

	public long healtyAtTicks{
		get{
			try{
				// While a disease is set (non-negative) no cure is timing, so -1 is returned.
				if(currentDisease>=0) return -1;
				return Convert.ToInt64(_param.Split(' ')[2]);
			}catch{
				return -1;
			}
		}
	}

	public bool termometerGiven{
		get{
			try{
				return Convert.ToInt32(_param.Split(' ')[3])==0?false:true;
			}catch{
				return false;
			}
		}
		set{
			// Rewrites the whole string, so any field that fails to parse is saved back as its
			// fallback value.
			setParam(daysToIllness,currentDisease,healtyAtTicks,value,curingDisease);
		}
	}

	public int curingDisease{
		get{
			try{
				return Convert.ToInt32(_param.Split(' ')[4]);
			}catch{
				return 0;
			}
		}
	}

	public float progression{
		get{
			if(daysToIllness==0 && !done && healtyAtTicks>=0){
				// Elapsed share of the cure: with 450 of 1800 seconds left, 1-450/1800 gives 0.75.
				return Mathf.Clamp01(1-(float)((healtyAtTicks-DateTime.UtcNow.Ticks)/TimeSpan.TicksPerSecond)/secondsForCure);
			}
			return 0;
		}
	}

	public override void reset (int numDays)
	{
		base.reset (numDays);
		if(numDays<0) return;
		int disease = r.Next(patologiesBaseNames.Length);
		// E.g. 3 days left and 5 passed gives -2, then random minDays..maxDays steps are added
		// until the count is non-negative.
		int newDaysToIllness = numDays>=minDaysForSureIllness?0:(daysToIllness - numDays); 
		while(newDaysToIllness<0){
			newDaysToIllness += r.Next(minDays,maxDays+1);
		}
		setParam(newDaysToIllness,disease,-1,false,disease);
	}

	protected override void parameterSet ()
	{
		try{
			// Done once illness has arrived, the disease is cleared, and the cure time has passed
			// or no cure end is stored.
			_done = daysToIllness==0 && currentDisease<0 && (DateTime.UtcNow.Ticks>=healtyAtTicks || healtyAtTicks<0);
			if(_done && healtyAtTicks >= 0){
				updatePoints = true;
				internallyActived = true;
				doneTrigger();
				internallyActived = false;
				updatePoints = false;
			}
		}catch{

		}
	}

	public void startDone(){
		if(healtyAtTicks>=0) return;
		setParam(0,-1,DateTime.UtcNow.Ticks + TimeSpan.TicksPerSecond*secondsForCure,termometerGiven,curingDisease);
		manager.change();
	}

	protected override void doneTrigger ()
	{
		base.doneTrigger ();
		// Clearing the cure end keeps a later parameterSet on this string from triggering again.
		setParam(0,-1,-1,termometerGiven, curingDisease);
	}

	public override bool inactive ()
	{
		return daysToIllness!=0;
	}

	public override string ToString (int index)
	{
		switch(index){
		case 0:
			if(inactive()){
				return manager.scene.internationalization.getValue(withoutIllnessBaseName);
			}else if(done){
				return manager.scene.internationalization.getValue(curedBaseName);
			}else if(healtyAtTicks<0){
				return manager.scene.internationalization.getValue(notInCureBaseName);
			}else{
				// 3725 seconds left is split and shown as 1:02:05.
				long s = (long)((1-progression)*secondsForCure);
				long ss = s%60;
				s/=60;
				long m = s%60;
				long h = s/60;
				return string.Format("{0:0}:{1:00}:{2:00}",h,m,ss);
			}
		default:
			return currentDisease<0 || currentDisease >= patologiesBaseNames.Length?manager.scene.internationalization.getValue(notWithPatologyBaseName):manager.scene.internationalization.getValue(patologiesBaseNames[currentDisease]);
		}
	}
}
