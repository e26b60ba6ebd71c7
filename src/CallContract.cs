/*
 * Declares a one-operation string request/reply service contract and a recent-file callback
 * delegate.
 */
using System.ServiceModel;

namespace SYTAREX.Services
{
    public delegate void OpenRecentFileHandler(string FileName);

	[ServiceContract()]
	public interface INetPipeMessage
	{
		[OperationContract()]
		string SendMessage(string query);
	}

}
