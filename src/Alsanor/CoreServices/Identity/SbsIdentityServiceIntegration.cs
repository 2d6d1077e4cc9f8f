/*
 * Ties a login provider's identity to a backend user and turns each HTTP status into either a
 * final IdentityResult (the Success side of the Either) or an IdentityConflictWithContinuation
 * (the Failure side) that carries a callback for the player's yes/no decision. The public methods
 * take the user id from the current authentication context and pass it to internal overloads.
 * Those overloads may call themselves again with the ETag the server returned, so the retry is a
 * conditional request. The nested operation classes hold a conflict's callback in an
 * OperationContext; on acceptance they clear the passbook and re-enter AssociatePrimaryIdentity
 * under another user id.
 */
using System;
using System.Linq;
using Alsanor.Foundation.Json;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Identity;

namespace Alsanor.CoreServices.Identity
{
    using Identity = Alsanor.Services.Identity.Identity;
    public class SbsIdentityServiceIntegration : IStateProvider
    {
        /// <summary>
        /// The nested OldIdStateVsNewIdOperation also reads this field through its context to send
        /// the new-user request.
        /// </summary>
        internal readonly SbsNetworking _networking;
        private readonly SbsAuthentication _authentication;

        public SbsIdentityServiceIntegration(SbsNetworking networking, SbsAuthentication authentication)
        {
            _networking = networking;
            _authentication = authentication;
        }

        public Either<IdentityResult, IdentityConflictWithContinuation> AssociatePrimaryIdentity(PassBook passbook,
                                                                                                  Identity identity)
        {
            // Passes a null etag, so the first request is unconditional and a direct success
            // reports IdentityVerifiedFirstTime.
            return AssociatePrimaryIdentity(passbook, _authentication.GetUserContext().user_id, identity, null);
        }


        public Either<IdentityResult, IdentityConflictWithContinuation> AssociateSecondaryIdentity(PassBook passbook,
                                                                                                   Identity identity)
        {
            // Uses the current user id and no etag, in the same way as the primary overload.
            return AssociateSecondaryIdentity(passbook, _authentication.GetUserContext().user_id, identity, null);
        }

        #region internal methods

        /// <summary>
        /// Stops early when the passbook already holds the same provider-side UserId. Otherwise it
        /// posts the association as userId and maps the status. The etag is null on the first call
        /// and carries the server's ETag on a retry or a continuation.
        /// </summary>
        internal Either<IdentityResult, IdentityConflictWithContinuation> AssociatePrimaryIdentity(PassBook passbook,
                                                                                                   string userId,
                                                                                                   Identity identity,
                                                                                                   string etag)
        {
            if (identity == null)
            {
                return Result(IdentityResult.NoPrimaryIdentity);
            }

            // A provider with no stored passport falls back to a fresh Passport, so the comparison
            // below runs without a missing-value check.
            var oldPassport = passbook.GetIdentityOf(identity.IdentityProvider.Id).ValueOr(new Passport());
            if (identity.Passport.UserId == oldPassport.UserId)
            {
                return Result(IdentityResult.IdentityVerified);
            }

            // The request is made for userId, which inside a conflict continuation is the remote
            // or newly created user rather than the current one.
            var userContext = _authentication.GetUserContextForUserId(userId);
            var request = CreateSocialRequest(_networking, identity, userContext, etag);
            SbsResponse response;
            try
            {
                // Any exception while sending is reported as IdentityUnverified, and the passbook
                // and user id are left unchanged.
                response = _networking.SendRequest(request);
            }
            catch (Exception)
            {
                return Result(IdentityResult.IdentityUnverified);
            }

            switch ((int) response.StatusCode)
            {
                case 200:
                case 204:
                    // The authenticated user switches to userId before the passport is recorded,
                    // so after a continuation the session belongs to the id that was just
                    // associated.
                    _authentication.UpdateUserId(userId);
                    passbook.Add(identity.Passport);
                    // Example: the first call gets 412, the body lists this userId, and the retry
                    // with the ETag gets 204; because etag is no longer null, the result is
                    // IdentityVerified rather than IdentityVerifiedFirstTime.
                    return etag == null ? Result(IdentityResult.IdentityVerifiedFirstTime) : Result(IdentityResult.IdentityVerified);
                case 403:
                case 412:
                case 428:
                    // The passbook is read again, without the empty-Passport fallback, so the code
                    // can tell whether the player had any passport for this provider; that choice
                    // picks the conflict type below.
                    var oldPassportOption = passbook.GetIdentityOf(identity.IdentityProvider.Id);

                    var associdationResponse = response.BodyString.Deserialize<AssociationResponse>();
                    var associdationResponseUserIds = associdationResponse != null ? associdationResponse.user_ids : null;
                    if (associdationResponseUserIds == null)
                    {
                        return Result(IdentityResult.IdentityUnverified);
                    }

                    if (associdationResponseUserIds.Length == 0)
                    {
                        // The id we are trying to associate is not associated. At all.
                        // So we ask the user if he wants to delete its old identity data for this provider and continue using the ones of the new id
                        var operationContext = new OperationContext(this, passbook, userContext, identity);
                        // Accepting this continuation creates a new user and attaches the identity
                        // to it; the remote user id is Nothing because no user is listed.
                        return Conflict(new IdentityConflictWithContinuation(
                                            ConflictType.OldIdStateVsNewId,
                                            new OldIdStateVsNewIdOperation(operationContext).HandleDecision,
                                            oldPassportOption,
                                            identity.Passport,
                                            Maybe.Nothing<string>()));
                    }
                    else if(userId == associdationResponseUserIds[0])
                    {
                        // The server lists the same user as the owner, so the request is repeated
                        // with the returned ETag, and the outcome of that retry becomes the
                        // result.
                        return AssociatePrimaryIdentity(passbook, userId, identity, response.ETag);
                    }
                    else
                    {
                        // Either the current state is the OldIdState, so we are presenting the OldIdStateVsNewIdState conflict
                        // Or the current state is the NoneState, so we are presenting the OldStateVsNewIdState conflict
                        var conflictType =
                            oldPassportOption.Map(_ => ConflictType.OldIdStateVsNewIdState)
                                             .ValueOr(ConflictType.OldStateVsNewIdState);
                        var operationContext2 = new OperationContext(this, passbook, userContext, identity);
                        // Only the first listed user id is used, both as the target of the switch
                        // and as the id shown to the player; the continuation reuses this
                        // response's ETag.
                        return Conflict(new IdentityConflictWithContinuation(
                                            conflictType,
                                            new ChangeToNewIdStateOperation(operationContext2,
                                                                            associdationResponseUserIds[0],
                                                                            response.ETag,
                                                                            conflictType).HandleDecision,
                                            oldPassportOption,
                                            identity.Passport,
                                            Maybe.Just(associdationResponseUserIds[0])));
                    }
                // Any other status leaves the passbook and user unchanged.
                default:
                    return Result(IdentityResult.IdentityUnverified);
            }
        }


        /// <summary>
        /// Unlike the primary flow, this one never yields a conflict and does not check the
        /// passbook first. A null identity gives IdentityUnverified, and success records the
        /// passport. A 403, 412 or 428 can lead to a cleanup or a retry, which calls this method
        /// again with the first response's ETag.
        /// </summary>
        internal Either<IdentityResult, IdentityConflictWithContinuation> AssociateSecondaryIdentity(PassBook passbook,
                                                                                                     string userId,
                                                                                                     Identity identity,
                                                                                                     string etag)
        {
            if (identity == null)
            {
                return Result(IdentityResult.IdentityUnverified);
            }

            var userContext = _authentication.GetUserContextForUserId(userId);
            var request = CreateSocialRequest(_networking, identity, userContext, etag);
            SbsResponse response;
            try
            {
                response = _networking.SendRequest(request);
            }
            catch (Exception)
            {
                return Result(IdentityResult.IdentityUnverified);
            }

            switch ((int) response.StatusCode)
            {
                case 200:
                case 204:
                    _authentication.UpdateUserId(userId);
                    passbook.Add(identity.Passport);
                    return Result(IdentityResult.IdentityVerified);
                case 403:

                    var associdationResponse = response.BodyString.Deserialize<AssociationResponse>();

                    // On a 403 the list of other social network ids is searched for an entry with
                    // this userId. Its sn_id, paired with this provider's id, names the
                    // association that is deleted before the retry.
                    if (associdationResponse.other_social_network_ids != null)
                    {
                        var socialNetworkId =
                            associdationResponse.other_social_network_ids.FirstOrDefault(id => userId == id.user_id);

                        if (socialNetworkId != null && socialNetworkId.sn_id != null)
                        {
                            // The delete request carries the etag this call received, not the ETag
                            // from the 403 response.
                            var deleteRequest = _networking.RequestFactory.CreateDeleteSocialAssociationRequest(
                                userContext,
                                etag,
                                identity.IdentityProvider.Id,
                                socialNetworkId.sn_id);
                            SbsResponse deletionResponse;
                            try
                            {
                                deletionResponse = _networking.SendRequest(deleteRequest);
                            }
                            catch (Exception)
                            {
                                return Result(IdentityResult.IdentityUnverified);
                            }

                            switch ((int) deletionResponse.StatusCode)
                            {
                                case 200:
                                case 204:
                                    // After a successful delete, the association is retried with
                                    // the 403 response's ETag.
                                    return AssociateSecondaryIdentity(passbook, userId, identity, response.ETag);
                                default:
                                    return Result(IdentityResult.IdentityUnverified);
                            }
                        }
                        // No entry for this user, or an entry without sn_id, means nothing can be
                        // removed.
                        return Result(IdentityResult.IdentityUnverified);
                    }
                    return Result(IdentityResult.IdentityUnverified);
                case 412:
                case 428:
                    var associdationResponse2 = response.BodyString.Deserialize<AssociationResponse>();

                    // Any listed user triggers a retry with the ETag; unlike the primary flow, the
                    // listed id is not compared with userId.
                    if (associdationResponse2.user_ids != null && associdationResponse2.user_ids.Any())
                    {
                        return AssociateSecondaryIdentity(passbook, userId, identity, response.ETag);
                    }

                    return Result(IdentityResult.IdentityUnverified);
                default:
                    return Result(IdentityResult.IdentityUnverified);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Wraps a final outcome on the Success side, which Map in the continuations rewrites.
        /// </summary>
        private static Either<IdentityResult, IdentityConflictWithContinuation> Result(IdentityResult result)
        {
            return Either.Success<IdentityResult, IdentityConflictWithContinuation>(result);
        }

        /// <summary>
        /// Wraps a conflict on the Failure side, so the caller must ask the player and invoke the
        /// continuation.
        /// </summary>
        private static Either<IdentityResult, IdentityConflictWithContinuation> Conflict(
            IdentityConflictWithContinuation conflict)
        {
            return Either.Failure<IdentityResult, IdentityConflictWithContinuation>(conflict);
        }

        private static SbsRequest CreateSocialRequest(SbsNetworking networking,
                                                      Identity identity,
                                                      UserContext userContext,
                                                      string etag = null)
        {
            // When a provider supplies AuthenticationParams, all of them are sent; otherwise the
            // single AuthToken goes under the key token. ToDictionary throws if two params share a
            // key.
            var authenticationParamDict = identity.AuthenticationParams != null
                                              ? identity.AuthenticationParams.ToDictionary(a => a.Key, a => a.Value)
                                              : new System.Collections.Generic.Dictionary<string, string>
                                                {
                                                    {"token", identity.AuthToken}
                                                };

            // The passport's UserId is sent as the provider-side id, and the etag is passed
            // through as given.
            return networking.RequestFactory.CreateCreateSocialAssociationSbsRequest(
                userContext,
                etag,
                identity.IdentityProvider.Id,
                identity.Passport.UserId,
                authenticationParamDict);
        }

        #endregion

        #region helper methods and structs

        /// <summary>
        /// Holds what a continuation needs to redo the association later; because it is a struct,
        /// each operation gets its own copy.
        /// </summary>
        private struct OperationContext
        {
            public PassBook Passbook;
            public UserContext UserContext;
            public SbsIdentityServiceIntegration SbsIdentityServiceIntegration;
            public Identity Identity;

            internal OperationContext(SbsIdentityServiceIntegration sbsIdentityServiceIntegration,
                                      PassBook passBook,
                                      UserContext userContext,
                                      Identity identity)
            {
                this.SbsIdentityServiceIntegration = sbsIdentityServiceIntegration;
                Passbook = passBook;
                UserContext = userContext;
                Identity = identity;
            }
        }

        /// <summary>
        /// Continuation for conflicts in which another backend user already owns the identity:
        /// accepting drops the local passports and adopts that user, while declining sends no
        /// request.
        /// </summary>
        private class ChangeToNewIdStateOperation
        {
            private readonly OperationContext _context;
            private readonly string _remoteId;
            private readonly string _etag;
            private readonly ConflictType _conflictType;

            internal ChangeToNewIdStateOperation(OperationContext context, string remoteId, string etag, ConflictType conflictType)
            {
                _context = context;
                _remoteId = remoteId;
                _etag = etag;
                _conflictType = conflictType;
            }

            public Either<IdentityResult, IdentityConflictWithContinuation> HandleDecision(bool b)
            {
                if (!b)
                {
                    return Result(IdentityResult.IdentityUnverified);
                }

                // The passbook is emptied before the request, so if the request then fails, the
                // local passports are already gone.
                _context.Passbook.Clear();
                // Re-enters the primary flow as the remote user with the conflict's ETag. The
                // final result, unless IdentityUnverified, is relabelled IdentityChanged when a
                // passport existed before, and IdentityChangedFromNone otherwise.
                return _context.SbsIdentityServiceIntegration.AssociatePrimaryIdentity(
                    _context.Passbook,
                    _remoteId,
                    _context.Identity,
                    _etag).Map(a => a == IdentityResult.IdentityUnverified
                                         ? a
                                         : _conflictType == ConflictType.OldIdStateVsNewIdState
                                         ? IdentityResult.IdentityChanged
                                         : IdentityResult.IdentityChangedFromNone);
            }
        }

        /// <summary>
        /// Continuation for an identity that no backend user holds: accepting creates a new user
        /// and attaches the identity to it.
        /// </summary>
        private class OldIdStateVsNewIdOperation
        {
            private readonly OperationContext _context;

            internal OldIdStateVsNewIdOperation(OperationContext context)
            {
                _context = context;
            }

            public Either<IdentityResult, IdentityConflictWithContinuation> HandleDecision(bool b)
            {
                if (!b)
                {
                    return Result(IdentityResult.IdentityUnverified);
                }

                _context.Passbook.Clear();

                // Create a new User.
                var request = _context.SbsIdentityServiceIntegration._networking.RequestFactory.CreateNewUserRequest(_context.UserContext);
                SbsResponse response;
                try
                {
                    response = _context.SbsIdentityServiceIntegration._networking.SendRequest(request);
                }
                catch (Exception)
                {
                    return Result(IdentityResult.IdentityUnverified);
                }

                // A non-success status of the new-user response gives IdentityUnverified; otherwise
                // the presence of user_id in the body is checked.
                var newUserStatus = (int) response.StatusCode;
                if (newUserStatus < 200 || newUserStatus > 299)
                {
                    return Result(IdentityResult.IdentityUnverified);
                }
                var newUser = response.BodyString.Deserialize<NewUser>();

                // An empty or missing id surfaces as an exception to whoever calls HandleDecision,
                // not as an IdentityResult.
                if (string.IsNullOrEmpty(newUser.user_id))
                {
                    throw new NullReferenceException();
                }

                // Associate the identity.
                return _context.SbsIdentityServiceIntegration.AssociatePrimaryIdentity(_context.Passbook,
                                                                                       newUser.user_id,
                                                                                       _context.Identity,
                                                                                       null).Map(
                    a => a == IdentityResult.IdentityUnverified ? a : IdentityResult.IdentityChangedToNew);
            }
        }

        #endregion
    }
}
