/*
 * A logging section made of an optional level definition and an ordered list of message groups;
 * only a set subsection is created at construction. Groups keep their insertion order and
 * duplicates are allowed. Both lookup methods scan the list and return the first group whose ID
 * matches, or null.
 */
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiLoggingSection : CpiSection, ICpiLoggingSection
	{
        private ILevelDef _levelDef;
        private List<IMsgGrp> _msgGrps = new List<IMsgGrp>();

        #region constructors

        public CpiLoggingSection()
            : base()
        {
            this.InitSetSection();
        }

        #endregion

        #region CpiBaseSection implementation

        /// <summary>
        /// Either a level definition or at least one message group makes the section non-empty;
        /// otherwise the inherited subsection checks decide.
        /// </summary>
        public override bool IsEmpty()
        {
            if (_msgGrps.Count > 0 || _levelDef != null)
            {
                return false;
            }
            return base.IsEmpty();
        }

        /// <summary>
        /// Only the levels inside the level definition's LevelSet are validated, not the definition
        /// object itself; each group is validated too, and no check stops early.
        /// </summary>
        public override bool IsValid(ValidationContext context) 
        {
            bool isValid = true;
            isValid &= base.IsValid(context);
            if (this.LevelDefinition != null) 
            {
                foreach (ILevel level in this.LevelDefinition.LevelSet.Values)
                {
                    isValid &= level.IsValid(context);
                }
            }
            foreach (IMsgGrp msgGrp in this.MsgGrps)
            {
                isValid &= msgGrp.IsValid(context);
            }
            return isValid;
        }
        #endregion

        #region CpiLoggingSection members

        public void AddMsgGrp(IMsgGrp msgGrp)
        {
            _msgGrps.Add(msgGrp);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of the given group object.
        /// </summary>
        public void RemoveMsgGrp(IMsgGrp msgGrp)
        {
            _msgGrps.Remove(msgGrp);
        }

        public IMsgGrp FindMsgGrp(string msgGrpId)
        {
            foreach (IMsgGrp msgGrp in _msgGrps)
            {
                if (msgGrp.ID == msgGrpId)
                    return msgGrp;
            }
            return null;
        }
        #endregion

        #region ICpiLoggingSection members

        public IEnumerable<IMsgGrp> MsgGrps
        {
            get
            {
                return _msgGrps;
            }
        }
              
        public ILevelDef LevelDefinition
        {
            get
            {
                return _levelDef;
            }

            set 
            {
                _levelDef = value;
            }
        }

        public IMsgGrp FindMessageGroup(string id)
        {

            foreach (IMsgGrp msgGrp in _msgGrps)
            {
                if (msgGrp.ID == id)
                {
                    return msgGrp;
                }
            }

            return null;
        }
        #endregion
    }
}
