/*
 * Checks, without starting the host, that the API registry finds names regardless of case, keeps
 * the first object registered under a name and returns null when the stored object is not of the
 * requested type. It also checks that keys and characters map to engine key codes, with
 * s3eKeyFirst for those that have none.
 */
using s3e_native;
using System.Windows.Input;

namespace Evnoren.App.Tests
{
    public class RegistryAndKeyTests
    {
        private class Managed : IManagedS3EAPI { }
        private class Native : INativeS3EAPI { }

        [Fact]
        public void RegistryIsCaseBlindKeepsTheFirstAndChecksTheType()
        {
            var manager = new s3eAPIManager();
            var first = new Managed();
            Assert.True(manager.RegisterManagedAPI("s3eDebug", first));
            // A name that differs only in case counts as taken, so this registration fails and
            // later lookups still return first.
            Assert.False(manager.RegisterManagedAPI("S3EDEBUG", new Managed()));
            Assert.Same(first, manager.GetManagedAPI<Managed>("S3eDeBuG"));
            Assert.Null(manager.GetManagedAPI<Managed>("absent"));
            Assert.Null(manager.GetManagedAPI<IManagedS3EDeviceAPI>("s3eDebug"));

            var native = new Native();
            Assert.True(manager.RegisterNativeAPI("Renderer", native));
            Assert.False(manager.RegisterNativeAPI("renderer", new Native()));
            Assert.Same(native, manager.GetNativeAPI<Native>("RENDERER"));
            Assert.Null(manager.GetNativeAPI<RendererNativeInterface>("Renderer"));
            // Managed and native registrations are looked up separately: s3eDebug was registered
            // only as managed, so the native lookup finds nothing.
            Assert.Null(manager.GetNativeAPI<Native>("s3eDebug"));
        }

        [Fact]
        public void KeysMapDigitsLettersAndPunctuation()
        {
            Assert.Equal(s3eKeyEnum.s3eKey7, s3eKeyboard.KeyToS3EKeyEnum(Key.D7));
            Assert.Equal(s3eKeyEnum.s3eKeyQ, s3eKeyboard.KeyToS3EKeyEnum(Key.Q));
            Assert.Equal(s3eKeyEnum.s3eKeyBackspace, s3eKeyboard.KeyToS3EKeyEnum(Key.Back));
            Assert.Equal(s3eKeyEnum.s3eKeyFirst, s3eKeyboard.KeyToS3EKeyEnum(Key.Unknown));

            Assert.Equal(s3eKeyEnum.s3eKey7, s3eKeyboard.CharToS3EKeyEnum('7'));
            Assert.Equal(s3eKeyEnum.s3eKeyC, s3eKeyboard.CharToS3EKeyEnum('c'));
            Assert.Equal(s3eKeyEnum.s3eKeyC, s3eKeyboard.CharToS3EKeyEnum('C'));
            Assert.Equal(s3eKeyEnum.s3eKeyComma, s3eKeyboard.CharToS3EKeyEnum(','));
            Assert.Equal(s3eKeyEnum.s3eKeyEnter, s3eKeyboard.CharToS3EKeyEnum('\n'));
            Assert.Equal(s3eKeyEnum.s3eKeyFirst, s3eKeyboard.CharToS3EKeyEnum('~'));
        }
    }
}
