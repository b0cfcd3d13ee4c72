/*
 * Registers each server with its owning behaviour and gives it a request group name, so all of its
 * pending requests can be cancelled as one group.
 */
using Kanga;
namespace Core.Utils
{
    public class BaseServer
    {
        static int s_instanceId = 0;
        string m_requestGroupId;
        
        protected BaseServer(RequestBaseBehaviour owner)
        {
            if (owner != null)
            {
                owner.RegisterServer(this);
                // The counter is static and shared across instances, giving suffixes 0, 1 and so
                // on; with a null owner the group stays null.
                m_requestGroupId = this.ToString() + s_instanceId++;
            }
        }

        protected string GetRequestGroup()
        {
            return m_requestGroupId;
        }

        public void CancelRequests()
        {
            Server.Instance.CancelGroupRequest(m_requestGroupId);
        }
    }
}
