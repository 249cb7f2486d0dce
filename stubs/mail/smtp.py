# Stand-in SMTP server for the Mail plug-in, started by stubs/mail/start: python3-aiosmtpd on
# 127.0.0.1 with AUTH over plain text (no TLS), delivering each message into the recipient's Maildir
# that dovecot serves over POP3.
import mailbox
import sys
import threading

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

users_file, maildirs, port = sys.argv[1], sys.argv[2], int(sys.argv[3])
with open(users_file) as lines:
    users = dict(line.strip().split(":", 1) for line in lines if line.strip() and not line.startswith("#"))


def authenticate(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=isinstance(auth_data, LoginPassword)
                      and users.get(auth_data.login.decode()) == auth_data.password.decode(), handled=False)


class Deliver:
    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        if address.lower() not in users:
            return "550 no such user"
        envelope.rcpt_tos.append(address.lower())
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        for rcpt in envelope.rcpt_tos:
            mailbox.Maildir(f"{maildirs}/{rcpt}").add(envelope.original_content)
        return "250 OK"


Controller(Deliver(), hostname="127.0.0.1", port=port, authenticator=authenticate,
           auth_required=True, auth_require_tls=False).start()
threading.Event().wait()
