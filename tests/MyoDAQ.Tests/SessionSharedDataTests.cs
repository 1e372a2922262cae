/*
 * Checks the locking and notification rules of the session shared data. A SessionDataLock holds
 * the data through a count of nested locks, and other threads get the data back only when Dispose
 * drops the last hold. Notifications requested under the lock are raised once it is released. A
 * helper probes from another thread whether the lock can be taken within a time limit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRAZO.Config;
using Xunit;

namespace MyoDAQ.Tests
{
    public class SessionSharedDataTests
    {
        /// <summary>
        /// Whether another thread takes the session data lock within the given time.
        /// </summary>
        private static bool OthersCanLock(SessionSharedData data, int milliseconds = 5000)
        {
            // Wait returns false on a timeout, but the task keeps waiting and may still take and
            // release the lock later.
            return Task.Run(() =>
            {
                using (new SessionDataLock(data))
                {
                }
            }).Wait(milliseconds);
        }

        [Fact]
        public void NestedLocksReleaseTheDataOnlyAtTheLastUnlock()
        {
            var data = new SessionSharedData();
            var l = new SessionDataLock(data);
            Assert.Equal(0, data.DeviceCount);

            // The constructor already holds the lock once, so this Lock and Unlock pair leaves one
            // hold, and another thread must still be blocked.
            l.Lock();
            l.Unlock();
            Assert.False(OthersCanLock(data, 300));

            // Dispose drops the last hold, so another thread can take the lock.
            l.Dispose();
            Assert.True(OthersCanLock(data));

            // An Unlock more than was locked does nothing.
            l.Unlock();
            using (new SessionDataLock(data))
            {
                Assert.Equal(0, data.DeviceCount);
            }
        }

        [Fact]
        public void NotificationsAreRaisedWithTheLockReleased()
        {
            var data = new SessionSharedData();
            var raised = new List<(string, bool)>();
            // The handler probes the lock from another thread; a true result means the data was
            // already released when the event was raised.
            data.PropertyChanged += (s, e) => raised.Add((e.PropertyName, OthersCanLock(data)));

            using (var l = new SessionDataLock(data))
            {
                l.NotifyAll(SessionDataLock.DataTypes.Sync);
                l.NotifyAll(SessionDataLock.DataTypes.Latest);
                l.Notify("_Cleared");
                Assert.False(OthersCanLock(data, 300));
            }

            // Sync raises Devices and Latest, Latest raises TraceTypes and Latest, and the custom
            // name comes last; requests are kept in order and repeats are not merged.
            Assert.Equal(new[] { ("Devices", true), ("Latest", true), ("TraceTypes", true), ("Latest", true), ("_Cleared", true) }, raised);
        }

        [Fact]
        public void ADisconnectedDeviceReadsAsNotConnected()
        {
            var device = new OBRAZO.CommUpdate.Device();
            device.SetConnected(true);
            device.SetConnected(false);
            Assert.False(device.IsConnected);
        }
    }
}
