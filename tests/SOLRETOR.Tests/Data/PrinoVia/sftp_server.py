# A test SFTP server on 127.0.0.1 (Debian's python3-asyncssh) for PrinoVia's tests and tries:
#   /usr/bin/python3 sftp_server.py PORT USER PASSWORD ROOT
# serves the folder ROOT as "/" to one user and password, with a host key made at start, and
# prints "ready" and that key's fingerprint in WinSCP's form ("ssh-ed25519 255 ...").
import asyncio
import sys

import asyncssh

port, user, password, root = sys.argv[1:5]


class Server(asyncssh.SSHServer):
    def password_auth_supported(self):
        return True

    def validate_password(self, username, given):
        return username == user and given == password


async def main():
    key = asyncssh.generate_private_key('ssh-ed25519')
    await asyncssh.listen('127.0.0.1', int(port), server_host_keys=[key], server_factory=Server,
                          sftp_factory=lambda chan: asyncssh.SFTPServer(chan, chroot=root.encode()))
    print('ready ssh-ed25519 255 ' + key.get_fingerprint('sha256')[len('SHA256:'):], flush=True)
    await asyncio.Future()

asyncio.run(main())
