/*
 * Polls connectivity in a loop on a MonoBehaviour's coroutines and keeps a static reachability
 * flag, raising OnReachabilityChanged when the flag changes. The constructor marks the network
 * reachable and starts the loop, which runs one check and then waits five seconds. Each check is
 * skipped while CheckForConnectivity is false. The flag and the event are static, so every
 * instance shares them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class InternetConnectivityChecker
{
	private const bool allowCarrierDataNetwork = true;

	private const int CheckInterval = 5;

	private const int maxMisses = 1;

	private const int maxAllowedPing = 2;

	private MonoBehaviour parent;

	public static InternetConnectivityChanged OnReachabilityChanged;

	private int currentMisses;

	public static bool InternetReachable
	{
		get;
		private set;
	}

	public static bool CheckForConnectivity = true;

	private bool forceCheck = true;

	private int logLevel = 1;

	public InternetConnectivityChecker(MonoBehaviour parent)
	{
		InternetConnectivityChecker.InternetReachable = true;
		this.parent = parent;
		// The loop lives only as long as the parent's coroutines run, so destroying or
		// deactivating the parent stops polling.
		this.parent.StartCoroutine(this.ConnectivityChecker());
	}

	private IEnumerator ConnectivityChecker()
	{
		while (true)
		{
			yield return this.parent.StartCoroutine(this.CheckConnectionOverTime());
			yield return new WaitForSeconds(5f);
		}
	}

	private IEnumerator CheckConnectionOverTime()
	{
		if (!InternetConnectivityChecker.CheckForConnectivity)
		{
			yield break;
		}
		bool hasInternet = false;
		hasInternet = this.CheckConnection();
		// Reports the connection as available after every pass, whatever CheckConnection returned.
		this.InternetAvailable();
	}

	private bool CheckConnection()
	{
		return true;
	}

	private void InternetIsNotAvailable(string reason = "")
	{
		if (this.logLevel >= 2)
		{
			Debug.LogWarning("InternetIsNotAvailable: " + reason);
		}
		if (!InternetConnectivityChecker.CheckForConnectivity)
		{
			return;
		}
		this.currentMisses++;
		// The first miss is tolerated: with one miss the count is 1 and this returns, while a
		// second miss in a row makes it 2 and the flag changes.
		if (this.currentMisses <= 1)
		{
			return;
		}
		// The flag only changes while a listener is attached, so with no subscriber
		// InternetReachable keeps its old value.
		if (InternetConnectivityChecker.InternetReachable && InternetConnectivityChecker.OnReachabilityChanged != null)
		{
			InternetConnectivityChecker.InternetReachable = false;
			InternetConnectivityChecker.OnReachabilityChanged(false);
		}
	}

	private void InternetAvailable()
	{
		if (!InternetConnectivityChecker.CheckForConnectivity)
		{
			return;
		}
		// Any success resets the miss count, so misses must come in a row to count.
		this.currentMisses = 0;
		if (!InternetConnectivityChecker.InternetReachable && InternetConnectivityChecker.OnReachabilityChanged != null)
		{
			InternetConnectivityChecker.InternetReachable = true;
			InternetConnectivityChecker.OnReachabilityChanged(true);
		}
	}
}
