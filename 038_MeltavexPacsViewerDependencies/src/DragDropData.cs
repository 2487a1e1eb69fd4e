namespace Meltavex.Pacs.ViewerDependencies
{
    // Class to enable non-file objects to be dragged/dropped between application instances
    public class DragDropData
    {
        // stored data
        private object m_data;

        // store the cores data
        public DragDropData(object data)
        {
            m_data = data;
        }

        // get the cores data
        public virtual T GetData<T>()
        {
            // A failed cast returns default(T) (null or zero) instead of throwing, so callers
            // cannot tell a wrong type from stored null.
            T ret = default(T);
            try
            {
                ret = (T)m_data;
            }
            catch { }
            return ret;
        }
    }
}
