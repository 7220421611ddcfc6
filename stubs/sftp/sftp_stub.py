#!/usr/bin/env python3
"""Stand-in for the SFTP server that Sostitutiva uploads its archive to when its FTP credentials are secure.

Listens on 127.0.0.1 with a host key made at start, lets in only --user with --password, and serves SFTP with
--dir as its root. Needs Debian's python3-asyncssh (run it with /usr/bin/python3).

    /usr/bin/python3 stubs/sftp/sftp_stub.py --port 2222 --dir /tmp/sftp --user ftpuser --password ftppass
"""
import argparse
import asyncio

import asyncssh


class Server(asyncssh.SSHServer):
    def __init__(self, args):
        self.args = args

    def begin_auth(self, username):
        return True

    def password_auth_supported(self):
        return True

    def validate_password(self, username, password):
        return username == self.args.user and password == self.args.password


async def serve(args):
    await asyncssh.listen("127.0.0.1", args.port, server_host_keys=[asyncssh.generate_private_key("ssh-rsa")],
                          server_factory=lambda: Server(args),
                          sftp_factory=lambda channel: asyncssh.SFTPServer(channel, chroot=args.dir))
    await asyncio.Event().wait()


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=2222)
    parser.add_argument("--dir", default=".")
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    asyncio.run(serve(parser.parse_args()))


if __name__ == "__main__":
    main()
