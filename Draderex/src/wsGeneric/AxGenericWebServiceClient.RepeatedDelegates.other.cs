// Cut from AxGenericWebServiceClient.NetworkConfiguration.cs: these 18 delegate fields repeat AxGenericWebServiceClient.cs (the full field list), which is the copy kept in the build.
namespace Draderex.wsGeneric {
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        /// <summary>
        /// Begin, end and completed delegates for XmlGetConfigurazioneRete, in the shape
        /// ClientBase.InvokeAsync takes. The begin delegate starts the call, the end delegate
        /// returns its results as object[], and the callback raises completion on the captured
        /// context.
        /// </summary>
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetConfigurazioneReteDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetConfigurazioneReteDelegate;

        /// <summary>
        /// The results reach callers wrapped in XmlGetConfigurazioneReteCompletedEventArgs. Its
        /// Result first throws if the call failed or was cancelled, then casts results[0] to
        /// string.
        /// </summary>
        private System.Threading.SendOrPostCallback onXmlGetConfigurazioneReteCompletedDelegate;

        /// <summary>
        /// Same three-part pattern for XmlSetConfigurazioneRete, whose completion args also read a
        /// string from results[0].
        /// </summary>
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteDelegate;

        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompletedDelegate;

        /// <summary>
        /// The Compression get and set operations each have their own triple, and their completion
        /// args likewise expose a string result.
        /// </summary>
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetConfigurazioneReteCompressionDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetConfigurazioneReteCompressionDelegate;

        private System.Threading.SendOrPostCallback onXmlGetConfigurazioneReteCompressionCompletedDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteCompressionDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteCompressionDelegate;

        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompressionCompletedDelegate;

        /// <summary>
        /// The _v2 set is a separate service operation with its own three delegates and its own
        /// completion args type.
        /// </summary>
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteCompression_v2Delegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteCompression_v2Delegate;

        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompression_v2CompletedDelegate;

        /// <summary>
        /// Triple for XmlLaunchSqlCommandCompression. Its completion args also cast results[0] to
        /// string.
        /// </summary>
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlLaunchSqlCommandCompressionDelegate;

        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlLaunchSqlCommandCompressionDelegate;

        private System.Threading.SendOrPostCallback onXmlLaunchSqlCommandCompressionCompletedDelegate;
    }
}
