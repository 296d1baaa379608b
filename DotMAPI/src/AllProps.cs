namespace DotMAPI { 
    /// <summary>
    /// Property Reference Base class. This contains common code important
    /// to all property references.
    /// </summary>
    public class AllProps
    {
        /// <summary>
        /// Call this once to initialize the statics of all the property classes in the application.
        /// This gives a HUGE speed improvement. 
        /// Call AllProps.Init(Session);
        /// </summary>
        public static void Init(Session session) 
        {
            // Every class in this list goes through the same session, so each pays the
            // property-list fetch in BaseProps.Init again.
            BaseProps.Init(session,typeof(BaseProps));
            // A property class left out of this list keeps its static tags at zero until
            // BaseProps.Init is called for it directly.
            BaseProps.Init(session,typeof(ItemProps));
            BaseProps.Init(session,typeof(ItemPlusProps));
            BaseProps.Init(session,typeof(FolderProps));
            BaseProps.Init(session,typeof(RecurExceptionProps));
            BaseProps.Init(session,typeof(AppointmentProps));
            BaseProps.Init(session,typeof(ContactProps));
            BaseProps.Init(session,typeof(DistListProps));
            BaseProps.Init(session,typeof(JournalProps));
            BaseProps.Init(session,typeof(MailProps));
            BaseProps.Init(session,typeof(NoteProps));
            BaseProps.Init(session,typeof(PostProps));
            BaseProps.Init(session,typeof(TaskProps));
        }        
    }
}
