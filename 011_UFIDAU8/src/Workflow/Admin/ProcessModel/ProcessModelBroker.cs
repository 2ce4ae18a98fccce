/*
 * Holds a process model's identifiers, name, owning year, creation time, start event, publish
 * state and use state in private fields behind plain get/set properties. The data members do not
 * validate values or affect one another, so callers can set them in any order and read back
 * exactly what they wrote.
 */
namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{
    using System;

    /// <summary>
    ///     流程模型代理类
    ///     这个类不含任何逻辑
    /// </summary>
    public class ProcessModelBroker
    {
        private string mBelongYear;
        /// <summary>
        /// Until CreateTime is assigned this holds DateTime.MinValue, so callers can only tell an
        /// unset time by that value.
        /// </summary>
        private DateTime mCreateTime;
        private string mModelID;
        private string mModelName;
        /// <summary>
        /// Like mUsingState, this enum field starts at its type's zero value until assigned,
        /// whether or not that enum names a member for zero.
        /// </summary>
        private PublishState mModelPublishState;
        private string mStartEventID;
        private string mStartEventName;
        private UseState mUsingState;

        /// <summary>
        ///     账套编号
        /// </summary>
        public string BelongAccount
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// This setter and the other setters in this class store the value as given, so null or
        /// empty strings are accepted and later returned unchanged.
        /// </summary>
        public string BelongYear
        {
            get { return mBelongYear; }
            set { mBelongYear = value; }
        }

        /// <summary>
        ///     继续启用流程模型
        /// </summary>
        /// <returns></returns>
        public ResultInfo ContinueUse()
        {
            return null;
        }

        public DateTime CreateTime
        {
            get { return mCreateTime; }
            set { mCreateTime = value; }
        }

        public string ModelID
        {
            get { return mModelID; }
            set { mModelID = value; }
        }

        public string ModelName
        {
            get { return mModelName; }
            set { mModelName = value; }
        }

        public PublishState ModelPublishState
        {
            get { return mModelPublishState; }
            set { mModelPublishState = value; }
        }

        /// <summary>
        ///     暂停启用流程模型
        /// </summary>
        /// <returns></returns>
        public ResultInfo PauseUse()
        {
            return null;
        }

        public string StartEventID
        {
            get { return mStartEventID; }
            set { mStartEventID = value; }
        }

        public string StartEventName
        {
            get { return mStartEventName; }
            set { mStartEventName = value; }
        }

        public UseState UsingState
        {
            get { return mUsingState; }
            set { mUsingState = value; }
        }
    }
}
