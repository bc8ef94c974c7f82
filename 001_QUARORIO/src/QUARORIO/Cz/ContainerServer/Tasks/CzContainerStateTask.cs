/*
 * Task that carries a container ticket, the JobTicketState to move it to, and a message for the
 * server. Its Equals adds a ticket-id comparison to the checks Task.Equals makes.
 */
using System;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.CoZone;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzContainerStateTask : ContainerServerTask
    {
        private string _message;
        private DTOCoZoneContainerTicket _containerTicket;
        private JobTicketState _containerTicketNewState;

        public CzContainerStateTask(CommunicationController<ContainerServerTask> controller) : base(controller) { }

        #region Properties
        public DTOCoZoneContainerTicket ContainerTicket { get { return _containerTicket; } set { _containerTicket = value; } }
        public JobTicketState ContainerTicketNewState { get { return _containerTicketNewState; } set { _containerTicketNewState = value; } }
        public string Message { get { return _message; } set { _message = value; } }
        #endregion

        #region To Override
        /// <summary>
        /// Two state tasks with different ticket IDs are unequal. Otherwise Task.Equals decides,
        /// which needs the same runtime type and the same InProgress value. Both tickets must be
        /// set before comparing, because their IDs are read without null checks.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is CzContainerStateTask)
            {
                CzContainerStateTask tmpOther = (CzContainerStateTask)other;
                if (_containerTicket.ID != tmpOther.ContainerTicket.ID)
                {
                    return false;
                }
            }
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
