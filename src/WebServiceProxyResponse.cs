/// <summary>
/// A handler signature that takes the sender object and its WebServiceProxyResponseArgs.
/// </summary>
public delegate void WebServiceProxyResponse( object sender, WebServiceProxyResponseArgs e );
