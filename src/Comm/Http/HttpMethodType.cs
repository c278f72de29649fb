/*
 * Names the two HTTP verbs that a request to the local API can carry.
 */
namespace PeltaLin.Comm.Http
{
	public enum HttpMethodType
	{
		Get,
		Post,
	}
}
