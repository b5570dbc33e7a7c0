/*
 * Sends HTTP calls through the inherited ExecuteText and gets back the response in one of two
 * forms. The response goes either to the configured player, which turns it into one value per
 * output path, or straight back as raw text. The player also sets both the request and the
 * accepted content type, and decides whether the call counts as a page request. Each result is
 * captured inside the reader callback, so a method returns null if that callback never runs.
 */
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.Direct.API.Interface;
using DataPlus.Engine.DataEnhancement.Contract;
using DataPlus.Engine.DataEnhancement.Player;

namespace DataPlus.Engine.DataEnhancement.EndPoint
{
    public class APICallPlayer :  APICallBase
    {
        private readonly IPlayer _player;
        private readonly string[] _outputPaths;

        /// <summary>
        /// Shorthand that chains to the full constructor with no error processor.
        /// </summary>
        internal APICallPlayer(int nTimeOut, IPlayer player, string[] outputPaths) :
            this(nTimeOut, null, player, outputPaths)
        {
        }

        internal APICallPlayer(int nTimeOut, IAPIErrorProcessor errorProcessor,
            IPlayer player, string[] outputPaths) :
            base(nTimeOut, errorProcessor)
        {
            _player = player;
            _outputPaths = outputPaths;
        }

        internal IPlayer Player => _player;

        /// <summary>
        /// Only the HTML player marks the call as a page request.
        /// </summary>
        public override bool IsPageRequest => _player is PlayerHTML;

        protected override string RequestContentType => _player.ContentType;

        /// <summary>
        /// Asks for the same content type it sends, and both come from the player.
        /// </summary>
        protected override string AcceptContentType => RequestContentType;

        internal string[] ExecuteAPI(string strVerb, string strURL)
        {
            string[] tRet = null;

            // The response stream goes to the player together with this object's output paths, and
            // the method returns whatever array the player builds for them.
            ExecuteText(strVerb, strURL,
                null, // No request
                tReader =>
                {
                    // process response
                    tRet = _player.Process(strURL, tReader, _outputPaths);
                },
                null); // No error responses requested, use default settings..

            return tRet;
        }

        internal string ExecuteRaw(string strVerb, string strURL)
        {
            string tRet = null;

            ExecuteText(strVerb, strURL,
                null, // No request
                tReader =>
                {
                    // process response
                    tRet = tReader.ReadToEnd();
                },
                null); // No error responses requested, use default settings..

            return tRet;
        }

        /// <summary>
        /// Same as the overload without a body, except that the request string is written unchanged
        /// to the request stream before the response is read.
        /// </summary>
        internal string[] ExecuteAPI(string strVerb, string strURL, string tRequest)
        {
            string[] tRet = null;

            ExecuteText(strVerb, strURL,
                tWriter => // writer
                {
                    // write request
                    tWriter.Write(tRequest);
                },
                tReader =>
                {
                    // process response
                    tRet = _player.Process(strURL, tReader, _outputPaths);
                },
                null); // No error responses requested, use default settings..

            return tRet;
        }

        /// <summary>
        /// Raw form with a body: the request text goes out unchanged and the whole response comes
        /// back as one string, with no player processing.
        /// </summary>
        internal string ExecuteRaw(string strVerb, string strURL, string tRequest)
        {
            string tRet = null;

            ExecuteText(strVerb, strURL,
                tWriter => // writer
                {
                    // write request
                    tWriter.Write(tRequest);
                },
                tReader =>
                {
                    // process response
                    tRet = tReader.ReadToEnd();
                },
                null); // No error responses requested, use default settings..

            return tRet;
        }
    }
}
