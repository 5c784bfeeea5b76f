/// <summary>
/// Lists GET and POST as the request verbs for the web service proxy.
/// </summary>
public enum EnumWebServiceProxyAction {
	GET,
	POST
}
