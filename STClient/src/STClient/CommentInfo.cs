/*
 * A plain data holder for one comment: the commenting user's id, a recommendation type, and the
 * comment text, exposed as public fields.
 */
using System;

namespace STClient
{
    [Serializable]
    public sealed class CommentInfo : ISTComment
    {
        public int _nUserId;
        public UInt16 _nRecTypeId;
        public string _comment;
        public CommentInfo()
        {
            _nUserId = 0;
            _nRecTypeId = 0;
            _comment = "";
        }

        public CommentInfo(int nUserId, UInt16 nRecTypeId, string comment)
        {
            _nUserId = nUserId;
            _nRecTypeId = nRecTypeId;
            _comment = comment;
        }

        #region ISTComment Members


        /// <summary>
        /// Returns just the comment text, so a bound list of ISTComment items shows the text
        /// itself.
        /// </summary>
        public override string ToString()
        {
 	        return _comment;
        }

        #endregion
    }
}
