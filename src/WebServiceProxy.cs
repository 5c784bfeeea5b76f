/*
 * Wraps one Unity WWW GET or POST request in a component that runs it as a coroutine, tracks it
 * with a state machine, and reports the outcome through the OnCompleted event. A caller adds the
 * component, subscribes to the event, then calls GET or POST. ProcessAction starts work only from
 * IDLE. action_coro waits one frame, builds the WWW, and waits until the request is done, timed
 * out or cancelled. It then sets a final state and raises the event. Update counts elapsed time,
 * but only while the polling loop has enabled the component. A later request needs Reset to bring
 * the state back to IDLE.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebServiceProxyResponseArgs : EventArgs
{
	public WWW Response;
	public EnumWebServiceProxyState State;

	public WebServiceProxyResponseArgs( WWW response, EnumWebServiceProxyState state ) {
		Response = response;
		State = state;
	}
}

public class WebServiceProxy : MonoBehaviour
{
	// Constructor

	public WebServiceProxy() {
	}

	// Class Members

	private WWW _www;
	/// <summary>
	/// The timeout in seconds, compared against _timeElapsed, which Update accumulates.
	/// </summary>
	private float _requestTimeOut = 3f;
	private float _timeElapsed = 0;
	private EnumWebServiceProxyState _state = EnumWebServiceProxyState.IDLE;
	private bool _cancelled = false;
	private bool _enableOnUnpause;
	private bool _blocking = false;
	
	public event WebServiceProxyResponse OnCompleted;
	public EnumWebServiceProxyState State { get { return _state; } }
	/// <summary>
	/// Refreshed each polled frame from download or upload progress, and set back to 0 by
	/// RequestCleanup.
	/// </summary>
	public float Progress = 0;
	
	private void SetState( EnumWebServiceProxyState newState ) {
		this.log( String.Format( "proxy state change : {0} >> {1}", _state.ToString(), newState ) );
		_state = newState;
	}

	private void SetProgress( EnumWebServiceProxyAction action ) {
		if ( action == EnumWebServiceProxyAction.GET ) {
			Progress = _www.progress;
		}
		else if ( action == EnumWebServiceProxyAction.POST ) {
			Progress = _www.uploadProgress;
		}
	}
	
	/// <summary>
	/// STARTED counts as running, so a Reset during the frame before the coroutine resumes still
	/// stops it.
	/// </summary>
	private bool _isRunning {
		get {
			return _state == EnumWebServiceProxyState.BUSY || _state == EnumWebServiceProxyState.STARTED;
		}
	}

	private bool _isIdle {
		get {
			return _state == EnumWebServiceProxyState.IDLE;
		}
	}
	
	#region Unity MonoBehaviors
	private void Awake() {
	}

	/// <summary>
	/// Disabling the component keeps Update from counting time until a non-blocking request enables
	/// it.
	/// </summary>
	private void Start() {
		this.enabled = false;
	}

	private void Update() {
		if ( _isRunning ) {
			_timeElapsed += Time.deltaTime;
		}
	}

	private void OnEnable() {
	}

	private void OnDisable() {
	}
	
	#endregion
	#region Proxy Methods
	
	public EnumWebServiceProxyState GET( string url, float requestTimeOut = 3f, bool blockingCall = false ) {
		return ProcessAction( EnumWebServiceProxyAction.GET, url, null, null, requestTimeOut, blockingCall );
	}

	/// <summary>
	/// A null or empty body is replaced with "0" in UTF-8, so this overload always sends a body.
	/// </summary>
	public EnumWebServiceProxyState POST( string url, string data = null, Hashtable headers = null, float requestTimeOut = 3f, bool blockingCall = false ) {
		if ( String.IsNullOrEmpty( data ) ) {
			data = "0";
		}

		return ProcessAction( EnumWebServiceProxyAction.POST, url, System.Text.Encoding.UTF8.GetBytes( data ), headers, requestTimeOut, blockingCall );
	}

	/// <summary>
	/// A null body becomes a NUL character encoded with the default encoding.
	/// </summary>
	public EnumWebServiceProxyState POST( string url, byte[] data = null, Hashtable headers = null, float requestTimeOut = 3f, bool blockingCall = false ) {
		if ( data == null ) {
			data = System.Text.Encoding.Default.GetBytes( "\0" );
		}

		return ProcessAction( EnumWebServiceProxyAction.POST, url, data, headers, requestTimeOut, blockingCall );
	}

	/// <summary>
	/// If the state is not IDLE, this returns that state and does nothing. If the network is
	/// unreachable, the state becomes DISCONNECTED, and later calls return early until Reset.
	/// </summary>
	private EnumWebServiceProxyState ProcessAction( EnumWebServiceProxyAction action, string url, byte[] data, Hashtable headers, float requestTimeOut = 3f, bool blockingCall = false ) {
		if ( !_isIdle ) {
			return _state;
		}

		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			this.SetState( EnumWebServiceProxyState.DISCONNECTED );
		}
		else {
			_requestTimeOut = requestTimeOut;
			_blocking = blockingCall;
			
			StartCoroutine( action_coro( action, url, data, headers ) );
			// StartCoroutine runs only up to the first yield, which does nothing, so STARTED is
			// set here before the coroutine switches to BUSY on the next frame.
			this.SetState( EnumWebServiceProxyState.STARTED );
		}

		return _state;
	}

	private IEnumerator action_coro( EnumWebServiceProxyAction action, string url, byte[] data, Hashtable headers ) {
		#region Supplementary
		yield return null;
		this.SetState( EnumWebServiceProxyState.BUSY );
		
		if ( action == EnumWebServiceProxyAction.GET ) {
			_www = new WWW( url );
		}
		else if ( action == EnumWebServiceProxyAction.POST ) {
			// Starts from a text/plain Content-Type that caller headers can replace. Each header
			// value is cast to String and trimmed, so a value that is not a string throws.
			Hashtable h = new Hashtable();
			h.Add( "Content-Type", "text/plain" );
			
			if ( headers != null ) {
				foreach ( var k in headers.Keys ) {
					if ( h.ContainsKey( k ) ) {
						h[k] = ( (String) headers[k] ).Trim();
					}
					else {
						h.Add( k, ( (String) headers[k] ).Trim() );
					}
				}
			}
			
			_www = new WWW( url, data, h );
		}
		
		if ( _blocking ) {
			// Yielding the WWW resumes the coroutine when the request finishes. The component
			// stays disabled, so no time is counted and the timeout never fires in this mode.
			yield return _www;
		}
		else {
			_enableOnUnpause = true;
			this.enabled = true;
			// With a 3 second timeout, the loop ends on the first frame where the elapsed time
			// exceeds 3.
			while ( _timeElapsed <= _requestTimeOut && !_www.isDone && !_cancelled ) {
				SetProgress( action );
				yield return null;
			}
		}
		
		_enableOnUnpause = false;
		this.enabled = false;
		
		// house keeping
		SetProgress( action );
		
		// Cancellation takes precedence over timeout, and timeout over error. Both cancel and
		// timeout dispose the WWW first, so handlers receive a null Response.
		if ( _cancelled ) {
			_cancelled = false;
			disposeWww();
			this.SetState( EnumWebServiceProxyState.CANCELLED );
		}
		else if ( _timeElapsed > _requestTimeOut ) {
			disposeWww();
			this.SetState( EnumWebServiceProxyState.TIMEOUT );
		}
		else if ( _www.error != null ) {
			this.SetState( EnumWebServiceProxyState.ERROR );
		}
		else {
			this.SetState( EnumWebServiceProxyState.COMPLETED );
		}
		#endregion

		bool disposeSelf = false;
		if ( this.OnCompleted != null ) {
			this.OnCompleted( this, new WebServiceProxyResponseArgs( _www, _state ) );
		}
		else {
			disposeSelf = true;
		}
		
		// This disposes the WWW after the handlers return, so handlers must read response data
		// inside the event.
		RequestCleanup();		// required before the next run

		if ( disposeSelf ) {
			this.Dispose();
		}
	}

	private void RequestCleanup() {
		this.enabled = false;
		_timeElapsed = 0;
		Progress = 0;
		_blocking = false;

		disposeWww();
	}

	private void disposeWww() {
		if ( _www != null ) {
			_www.Dispose();
			_www = null;
		}
	}
	
	/// <summary>
	/// Stops any running coroutine and clears request data. It always returns true, with the state
	/// IDLE.
	/// </summary>
	public bool Reset() {
		if ( _isRunning ) {
			if ( _blocking ) {
				StopAllCoroutines();
				disposeWww();
			}
			else {
				// The cleanup below drops the WWW and returns to IDLE at once, so the polling
				// coroutine is stopped here too, before it could read the null WWW or cancel the
				// next request.
				StopAllCoroutines();
			}
		}

		RequestCleanup();
		SetState( EnumWebServiceProxyState.IDLE );
		return true;
	}

	/// <summary>
	/// Destroy removes only this component, and the GameObject remains.
	/// </summary>
	public void Dispose() {
		this.Reset();
		SetState( EnumWebServiceProxyState.NONE );
		Destroy( this );
	}
	
	#endregion
	#region Private Helper Methods
	
	private void log( string msg ) {
		Debug.Log( msg );
	}
	#endregion
}
